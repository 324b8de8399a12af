/*
 * Declares enums, delegates and small interfaces across the Newtonsoft.Json namespaces, with no
 * implementations. Flag enums combine values with bitwise OR, while the plain enums number their
 * members from 0. Several internal interfaces only wrap an underlying collection, dictionary or
 * list object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Utilities;
using System.Collections.Specialized;

namespace Newtonsoft.Json {
	public enum Required {
		Default,
		AllowNull,
		Always
	}
	
	public enum ConstructorHandling {
		Default,
		AllowNonPublicDefaultConstructor
	}
	
	public enum Formatting {
		None,
		Indented
	}
	
	public enum MissingMemberHandling {
		Ignore,
		Error
	}

	/// <summary>
	/// Ignore and Populate are separate bits, so IgnoreAndPopulate is 1 | 2 = 3, and testing (value
	/// &amp; Ignore) != 0 is true for both Ignore and IgnoreAndPopulate.
	/// </summary>
	[Flags]
	public enum DefaultValueHandling
	{
	    Include     = 0,             // 00
	    Ignore      = 1,             // 01
	    Populate    = 2,             // 10
	    IgnoreAndPopulate = Ignore | Populate   // 11
	}
	
	/// <summary>
	/// All is Objects | Arrays = 3 and does not include Auto, whose value is 4, so (All &amp; Auto)
	/// is 0.
	/// </summary>
	[Flags]
	public enum TypeNameHandling {
		None = 0,
		Objects = 1,
		Arrays = 2,
		Auto = 4,
		All = Objects | Arrays
	}
	
	public interface IJsonLineInfo {
		bool HasLineInfo();
		int LineNumber { get; }
		int LinePosition { get; }
	}
	/// <summary>
	/// All is 1 | 2 = 3, covering both kinds.
	/// </summary>
	[Flags]
	public enum PreserveReferencesHandling {
		None    = 0,
		Objects = 1,
		Arrays  = 2,
		All     = Objects | Arrays
	}
	
	public enum ReferenceLoopHandling {
		Error,
		Ignore,
		Serialize
	}
	
	public enum MemberSerialization {
		OptOut,
		OptIn
	}

	public enum NullValueHandling {
		Include,
		Ignore
	}
	
	public enum ObjectCreationHandling {
		Auto,
		Reuse,
		Replace
	}
}

namespace Newtonsoft.Json.Converters {
	internal interface IXmlElement : IXmlNode {
		void SetAttributeNode(IXmlNode attribute);
		string GetPrefixOfNamespace(string namespaceURI);
	}
	
	internal interface IXmlDeclaration : IXmlNode {
		string Version { get; }
		string Encoding { get; set; }
		string Standalone { get; set; }
	}
	
	public enum JsonDateTimeSerializationMode {
		Local, Utc, Unspecified, RoundtripKind
	}
}
namespace Newtonsoft.Json.ObservableSupport {
	public delegate void AddingNewEventHandler(object sender, AddingNewEventArgs e);
    public interface INotifyCollectionChanged {
		event NotifyCollectionChangedEventHandler CollectionChanged;
	}
    public interface INotifyPropertyChanging {
		event PropertyChangingEventHandler PropertyChanging;
	}

	public enum NotifyCollectionChangedAction {
        Add,Remove,Replace,Move,Reset
    }

	public delegate void NotifyCollectionChangedEventHandler(object sender, NotifyCollectionChangedEventArgs e);
	public delegate void PropertyChangingEventHandler(object sender, PropertyChangingEventArgs e);
}

namespace Newtonsoft.Json.Schema {
	/// <summary>
	/// Has no Flags attribute, so the three values are distinct options rather than bits.
	/// </summary>
	public enum UndefinedSchemaIdHandling {
        None = 0,
        UseTypeName = 1,
        UseAssemblyQualifiedName = 2
    }
	public delegate void ValidationEventHandler(object sender, ValidationEventArgs e);
}
namespace Newtonsoft.Json.Serialization {
	internal interface IMetadataTypeAttribute {
		Type MetadataClassType { get; }
	}
    /// <summary>
    /// The constructor delegate takes any number of arguments as an object array and returns
    /// object.
    /// </summary>
    public delegate object ObjectConstructor<T>(params object[] args);
}
namespace Newtonsoft.Json.Utilities {
	public delegate object D1();
	/// <summary>
	/// These three internal wrappers expose the wrapped object through one read-only property,
	/// alongside the non-generic collection interfaces.
	/// </summary>
	internal interface IWrappedCollection : IList, ICollection, IEnumerable {
		object UnderlyingCollection { get; }
	}
	internal interface IWrappedDictionary : IDictionary, ICollection, IEnumerable {
		object UnderlyingDictionary { get; }
	}
	internal interface IWrappedList : IList, ICollection, IEnumerable {
		object UnderlyingList { get; }
	}
	internal delegate T Creator<T>();
	/// <summary>
	/// MethodCall receives the target as a typed first argument and the remaining arguments as a
	/// params array.
	/// </summary>
	internal delegate TResult MethodCall<T, TResult>(T target, params object[] args);
}
namespace Newtonsoft.Json.Serialization
{
    /// <summary>
    /// Reads and writes one value on a given target object.
    /// </summary>
    public interface IValueProvider
    {
        void SetValue(object target, object value);
        object GetValue(object target);
    }
    public interface IContractResolver
    {
        JsonContract ResolveContract(Type type);
    }
}
