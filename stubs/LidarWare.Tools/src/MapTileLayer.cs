// Stub: stands in for LidarWare.Tools' map tile layer (an ESRI layer; a renderer): it holds its
// source and style.
namespace LidarWare.Tools
{
    public enum MapSource
    {
        AVOGlobe,
        Osm,
        AmapChina
    }

    public enum MapStyle
    {
        MarsClassic,
        MarsTopography,
        Road
    }

    public class MapTileLayer : ESRI.ArcGIS.Client.Layer
    {
        public MapSource MapSource { get; set; }
        public MapStyle MapStyle { get; set; }
    }
}
