using System;
using System.IO;
using System.Net;
using System.Drawing;

namespace TVScout
{
    class MetadataBase
    {
        public Image poster;
        /// <summary>
        /// Subclasses append a relative path to this base address, or clear it when there is no
        /// poster.
        /// </summary>
        public string name, posterUrl = "http://thetvdb.com/banners/";
        public int id;
        public string xml;


        /// <summary>
        /// Any failure, including an empty posterUrl, is swallowed and leaves poster unchanged, so
        /// callers must allow poster to stay null.
        /// </summary>
        public void FetchPoster()
        {
            try
            {
                WebRequest req = WebRequest.Create(posterUrl);
                //The response is closed to free its connection; the image keeps a copy of the stream
                using (WebResponse resp = req.GetResponse())
                {
                    MemoryStream buffer = new MemoryStream();
                    resp.GetResponseStream().CopyTo(buffer);
                    poster = Image.FromStream(buffer);
                }
            }
            catch (Exception) { }
        }
    }
}
