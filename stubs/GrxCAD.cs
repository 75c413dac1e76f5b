// A plain stand-in for the CAD host's API (GrxCAD.*): an in-memory drawing holding only the
// members that the plug-in, the example and the tests call. The real host is not rebuilt.
using System;
using System.Collections.Generic;

namespace GrxCAD.Runtime
{
	[AttributeUsage(AttributeTargets.Method)]
	public class CommandMethodAttribute : Attribute
	{
		public CommandMethodAttribute(string globalName) => GlobalName = globalName;
		public string GlobalName { get; }
	}
}

namespace GrxCAD.Geometry
{
	public struct Point3d { }
}

namespace GrxCAD.EditorInput
{
	public class Editor
	{
		public void WriteMessage(string message) => Console.Write(message);
	}
}

namespace GrxCAD.ApplicationServices
{
	using GrxCAD.DatabaseServices;
	using GrxCAD.EditorInput;

	public static class Application
	{
		public static DocumentCollection DocumentManager { get; } = new DocumentCollection();
	}

	public class DocumentCollection
	{
		public Document MdiActiveDocument { get; set; }
	}

	public class Document
	{
		public Database Database { get; } = new Database();
		public Editor Editor { get; } = new Editor();
	}
}

namespace GrxCAD.DatabaseServices
{
	public enum OpenMode { ForRead, ForWrite }

	public struct ObjectId
	{
		internal DBObject Object;
	}

	public class DBObject
	{
		internal ObjectId ObjectId => new ObjectId { Object = this };
	}

	public class DBDictionary : DBObject
	{
		readonly Dictionary<string, DBObject> entries = new Dictionary<string, DBObject>();
		public bool Contains(string key) => entries.ContainsKey(key);
		public ObjectId GetAt(string key) => entries[key].ObjectId;
		public void SetAt(string key, DBObject value) => entries[key] = value;
	}

	public struct TypedValue
	{
		/// <summary>
		/// The type code is dropped here, unlike the host's TypedValue, which keeps it as TypeCode.
		/// </summary>
		public TypedValue(int typeCode, object value) => Value = value;
		public object Value { get; }
	}

	public class ResultBuffer : List<TypedValue>
	{
		public ResultBuffer(params TypedValue[] values) : base(values) { }
	}

	public class Xrecord : DBObject
	{
		public ResultBuffer Data { get; set; }
	}

	public class Database
	{
		readonly DBDictionary namedObjects = new DBDictionary();
		public ObjectId NamedObjectsDictionaryId => namedObjects.ObjectId;
		public TransactionManager TransactionManager { get; } = new TransactionManager();
	}

	public class TransactionManager
	{
		public Transaction StartTransaction() => new Transaction();
	}

	public class Transaction : IDisposable
	{
		public DBObject GetObject(ObjectId id, OpenMode mode) => id.Object;
		/// <summary>
		/// Commit and Dispose do nothing here, so changes stand without a commit, unlike the host,
		/// where disposing an uncommitted transaction aborts it.
		/// </summary>
		public void Commit() { }
		public void Dispose() { }
	}
}
