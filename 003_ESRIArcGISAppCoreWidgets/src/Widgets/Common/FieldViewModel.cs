/*
 * Wraps one field of a feature layer, optionally with its data source, for lists where fields can
 * be selected. The caption prefers the data source's label for the field. The coded-domain and
 * subtype checks read the field and its layer info, and treat any missing piece as false.
 */
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Resources.Localization;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.FeatureService;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Common
{
    internal class FieldViewModel : Observable
    {
        private bool _isSelected;

        /// <summary>
        /// Both arguments default to null, which gives a "none" entry: Name is null and Caption is
        /// the NoneLabel resource.
        /// </summary>
        public FieldViewModel(Field field = null, DataSource dataSource = null)
        {
            this.Field = field;
            this.DataSource = dataSource;
        }

        public Field Field
        {
            get;
            private set;
        }

        public DataSource DataSource
        {
            get;
            private set;
        }

        public string Name
        {
            get
            {
                if (this.Field == null)
                    return null;

                return this.Field.Name;
            }
        }

        /// <summary>
        /// Gets the preferred caption for a field.
        /// </summary>
        public string Caption
        {
            get
            {
                if (this.Field == null)
                    return StringResources.NoneLabel;

                // A data source's label wins over the field's own display name.
                if (this.DataSource != null)
                    return this.DataSource.GetFieldLabel(this.Field.Name);

                return this.Field.GetDisplayName();
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value, "IsSelected"); }
        }

        public bool HasCodedValueDomain
        {
            get
            {
                return this.Field != null && this.Field.Domain is CodedValueDomain;
            }
        }

        public bool IsSubtypeField
        {
            get
            {
                // A missing field, data source, layer or layer info, or an empty type id field,
                // means this is not a subtype field.
                if (this.Field == null ||
                    this.DataSource == null ||
                    this.DataSource.FeatureLayer == null ||
                    this.DataSource.FeatureLayer.LayerInfo == null ||
                    string.IsNullOrEmpty(this.DataSource.FeatureLayer.LayerInfo.TypeIdField))
                    return false;

                // The names are compared with ordinal, case-sensitive string equality.
                return this.Field.Name == this.DataSource.FeatureLayer.LayerInfo.TypeIdField;
            }
        }
    }
}
