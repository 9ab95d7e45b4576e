/*
 * Names a property of T and says how to read it as text, either through selector functions or
 * through an attribute name; changes to Name go through SetValue of Fusion.BindingSource.
 */
using System;

namespace Seltevel.Jobs
{
    /// <summary>
    /// Generic descriptor for updating HCP job XML.
    /// </summary>
    public class PropertyDescriptor<T> : Fusion.BindingSource
	{
		private string? name;

		public PropertyDescriptor(string name, Func<T, string>? valueSelector = null, Func<T, string>? keyValueSelector = null)
		{
			this.Name = name;
			this.ValueSelector = valueSelector;
			// Without a key selector, the key is the displayed value itself.
			this.KeyValueSelector = keyValueSelector ?? valueSelector;
		}

		public PropertyDescriptor(string name, string? attributeName)
		{
			this.Name = name;
			AttributeName = attributeName;
		}

		public string? Name
		{
			get => this.name;
			set => this.SetValue(ref this.name, value);
		}

		public string? AttributeName { get; private set; }
		public bool IsFixedProperty { get; protected set; }
		public Func<T, string>? ValueSelector { get; private set; }
		public Func<T, string>? KeyValueSelector { get; set; }

		public override string ToString() => this.Name!;
	}
}
