/*
 * Season record whose poster URL appends "seasons/{series}-{season}.jpg" to the banner prefix; for
 * example, series 5, season 2 gives "seasons/5-2.jpg".
 */
namespace TVScout
{
    class Season : MetadataBase
    {
        public Episode[] Episodes = new Episode[100];

        public Season(int seasonNumber, int seriesID)
        {
            id = seasonNumber;
            posterUrl += "seasons/" + seriesID + "-" + id + ".jpg";
        }
    }
}
