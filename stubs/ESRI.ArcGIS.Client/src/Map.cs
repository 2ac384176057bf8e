// Stub: stands in for the ESRI ArcGIS WPF map (a renderer): a plain control that holds its layers
// and remembers its zoom and centre.
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.esri.com/arcgis/client/2009", "ESRI.ArcGIS.Client")]

namespace ESRI.ArcGIS.Client
{
    public class Layer
    {
        public string ID { get; set; }
    }

    public class LayerCollection : ObservableCollection<Layer>
    {
        public Layer this[string id]
        {
            get { return this.FirstOrDefault(l => l.ID == id); }
        }
    }

    public class Map : Control
    {
        private LayerCollection _layers = new LayerCollection();

        public LayerCollection Layers
        {
            get { return _layers; }
        }

        public double Resolution { get; private set; }

        public Geometry.Geometry Extent { get; private set; }

        public void Zoom(double factor)
        {
            // Stub stores the factor as Resolution; ArcGIS's Zoom scales the current view by it
            // (above 1 zooms in).
            Resolution = factor;
        }

        public void PanTo(Geometry.Geometry geometry)
        {
            // Stub stores the geometry as Extent; ArcGIS's PanTo centres the map on it, keeping
            // scale.
            Extent = geometry;
        }
    }
}

namespace ESRI.ArcGIS.Client.Geometry
{
    public class Geometry
    {
    }

    public class MapPoint : Geometry
    {
        public MapPoint(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; private set; }
        public double Y { get; private set; }
    }
}

namespace ESRI.ArcGIS.Client.Projection
{
    using System;
    using ESRI.ArcGIS.Client.Geometry;

    public class WebMercator
    {
        private const double Radius = 6378137.0;

        /// <summary>
        /// Spherical Web Mercator: longitude and latitude in degrees to metres.
        /// </summary>
        public Geometry FromGeographic(Geometry geographic)
        {
            MapPoint p = (MapPoint)geographic;
            double x = p.X * Math.PI / 180.0 * Radius;
            double y = Math.Log(Math.Tan(Math.PI / 4.0 + p.Y * Math.PI / 360.0)) * Radius;
            return new MapPoint(x, y);
        }
    }
}
