/*
 * Exposes one color owned elsewhere to a color picker, with a title and a transparency flag,
 * reading and writing it only through the two delegates.
 */
using System.Windows.Media;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Common
{
    /// <summary>
    /// Lets a color picker read and write one color of a dialog through the given delegates.
    /// </summary>
    internal class ColorGalleryViewModel : ViewModel
    {
        public delegate Color GetColor();

        public delegate void SetColor(Color color);

        private readonly GetColor _getColor;
        private readonly SetColor _setColor;

        public ColorGalleryViewModel(string title, GetColor getColor, SetColor setColor, bool allowTransparency)
        {
            Title = title;
            _getColor = getColor;
            _setColor = setColor;
            AllowTransparency = allowTransparency;
        }

        public string Title { get; private set; }

        public bool AllowTransparency { get; private set; }

        public Color Color
        {
            // No color is stored here; each read calls the getter, so the owner's current value is
            // shown.
            get { return _getColor(); }
            set
            {
                _setColor(value);
                // The change is raised after the write, so bindings read back through the getter.
                OnPropertyChanged("Color");
            }
        }
    }
}
