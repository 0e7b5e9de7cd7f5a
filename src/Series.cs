/*
 * Series record with 50 season slots; a nonempty poster path is appended to the banner prefix,
 * while an empty one clears the URL.
 */
namespace TVScout
{
    class Series : MetadataBase
    {
        public Season[] Seasons = new Season[50];

        public Series(int seriesID, string seriesName, string posterUrl, string xml)
        {
            id = seriesID;
            name = seriesName;
            this.xml = xml;
            if (posterUrl != "")
                this.posterUrl += posterUrl;
            else
                this.posterUrl = "";
        }
    }
}
