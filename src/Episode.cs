/*
 * Builds an episode record, joining a given relative poster path onto the inherited banner URL
 * prefix.
 */
using System;

namespace TVScout
{
    class Episode : MetadataBase
    {
        public string posterName;

        public Episode(int episodeNumber, string name, string xml, string posterUrl)
        {
            this.id = episodeNumber;
            this.name = name;
            this.xml = xml;
            if(posterUrl != "")
            {
                // Keeps the leading slash: "a/b/7.jpg" gives "/7.jpg".
                this.posterName = posterUrl.Substring(posterUrl.LastIndexOf("/"));
                this.posterUrl += posterUrl;
            }
            else
            {
                this.posterUrl = "";
            }
        }
    }
}
