/*
 * Wraps a single location Id string that starts empty.
 */
namespace GM_WAVitalsManager
{
    class LocationData : VitalsData
    {        
        public string Id { get; set; }
        
        public LocationData()
        {
            this.Id = "";
        }
    }
}
