/*
 * Provides a base for objects that raise PropertyChanged, with setters that notify only when the
 * stored value really changes. A property name comes from the caller's member name or from a
 * lambda whose body is a member access, read by GetPropertyName. PropertyNameIs lets a listener
 * test an event against such a lambda.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace ESRI.ArcGIS.AppCore.Infrastructure.Framework
{
    public class Observable : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // Equals(object, object) copes with nulls and boxed values, so setting the same value
            // raises nothing and returns false.
            if (Equals(field, value))
                return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Example: SetProperty(ref _name, value, () =&gt; Name) raises PropertyChanged for Name.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, Expression<Func<T>> property)
        {
            return SetProperty(ref field, value, property.GetPropertyName());
        }

        // No name: every property changed.
        protected void NotifyPropertyChanged()
        {
            OnPropertyChanged(null);
        }

        public void NotifyPropertyChanged<T>(Expression<Func<T>> property)
        {
            OnPropertyChanged(property.GetPropertyName());
        }

        // A memberwise clone shares the original's listeners until they are cleared.
        public void ClearPropertyChangedListeners()
        {
            PropertyChanged = null;
        }

        protected void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate first means a listener removed meanwhile can't leave a null to
            // invoke.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

// In the root namespace, so every part and the add-in SDK reach PropertyNameIs without a using line.
namespace ESRI.ArcGIS
{
    public static class PropertyNameExtensions
    {
        internal static string GetPropertyName<T>(this Expression<Func<T>> property)
        {
            // A body such as () => GetName() is not a MemberExpression, so the cast throws.
            return ((MemberExpression)property.Body).Member.Name;
        }

        public static bool PropertyNameIs<T>(this PropertyChangedEventArgs e, Expression<Func<T>> property)
        {
            // A null or empty name means every property changed, so it matches any lambda.
            return string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == property.GetPropertyName();
        }
    }
}
