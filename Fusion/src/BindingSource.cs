/*
 * Base for bindable objects whose setters store a value and raise PropertyChanged only on a real
 * change, taking the property name from the calling member, a string, or a lambda such as () =>
 * Name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace Fusion
{
    /// <summary>
    /// A base for objects that views bind to.
    /// </summary>
    public abstract class BindingSource : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Sets the field and raises <see cref="PropertyChanged"/> when the value changes.
        /// </summary>
        /// <returns>true when the value changed.</returns>
        protected bool SetValue<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // Values that are equal by the type's default comparer leave the field as it is and
            // raise nothing, so bindings are not refreshed for no change.
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        protected bool SetValue<T>(ref T field, T value, Expression<Func<object>> property)
        {
            // Lets a setter raise the name of a property other than the one it runs in.
            return SetValue(ref field, value, PropertyName(property));
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void RaisePropertyChanged(params string[] propertyNames)
        {
            foreach (var propertyName in propertyNames)
            {
                RaisePropertyChanged(propertyName);
            }
        }

        protected void RaisePropertyChanged(params Expression<Func<object>>[] properties)
        {
            RaisePropertyChanged(properties.Select(PropertyName).ToArray());
        }

        private static string PropertyName(Expression<Func<object>> property)
        {
            // A value-type property in a Func<object> lambda is wrapped in a boxing Convert node,
            // so that node is stripped to reach the member access; any other body shape fails the
            // cast with InvalidCastException.
            var body = property.Body is UnaryExpression unary ? unary.Operand : property.Body;
            return ((MemberExpression)body).Member.Name;
        }
    }
}
