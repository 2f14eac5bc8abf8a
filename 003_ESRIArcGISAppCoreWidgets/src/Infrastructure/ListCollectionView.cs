using System.Collections;
using System.Collections.Generic;
using System.Windows.Data;


namespace ESRI.ArcGIS.AppCore.Widgets.Infrastructure {
    /// <summary>
    /// A ListCollectionView that carries an item type parameter.
    /// </summary>
    internal class ListCollectionView<T> : ListCollectionView {
        /// <summary>
        /// T is not checked against the items; it only tags the view with an element type.
        /// </summary>
        public ListCollectionView(IList list)
            : base(list) {
        }
    }
}
