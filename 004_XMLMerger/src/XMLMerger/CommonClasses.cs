/*
 * A serializable key/value pair attached to widgets; Clone makes a new pair that shares the same
 * Value object.
 */
using System;
using System.Xml.Serialization;

namespace XMLMerger
{
	[XmlType(TypeName = "Property"), Serializable]
	public class Property
	{
		public string Key;
		public object Value;
		public Property()
		{

		}
		public Property(string key, object value)
		{
			Key = key;
			Value = value;
		}
		public Property Clone()
		{
			return new Property(Key, Value);
		}
	}
}
