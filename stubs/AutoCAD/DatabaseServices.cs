// Stands in for AutoCAD's API: a drawing's database held in memory, with only what the plug-in and its host call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// Keeps a drawing in memory: an ObjectId simply holds its object, and the current space shares
    /// the Database's RegAppTable so that AppendEntity can check XData application names.
    /// </summary>
    public enum OpenMode { ForRead, ForWrite }

    public struct ObjectId
    {
        internal ObjectId(DBObject target) { Target = target; }
        internal DBObject Target { get; }
    }

    public struct TypedValue
    {
        public TypedValue(int typeCode, object value) { TypeCode = typeCode; Value = value; }
        public int TypeCode { get; }
        public object Value { get; }
    }

    public class ResultBuffer
    {
        readonly List<TypedValue> values = new List<TypedValue>();
        public void Add(TypedValue value) => values.Add(value);
        public TypedValue[] AsArray() => values.ToArray();
    }

    public abstract class DBObject
    {
        public ObjectId ObjectId => new ObjectId(this);
    }

    public abstract class Entity : DBObject
    {
        public ResultBuffer XData { get; set; }
    }

    public class Line : Entity
    {
        public Line(Point3d start, Point3d end) { StartPoint = start; EndPoint = end; }
        public Point3d StartPoint { get; }
        public Point3d EndPoint { get; }
        /// <summary>
        /// Does nothing in this stub, whereas AutoCAD sets the entity's layer, colour, linetype and
        /// other properties from the database defaults.
        /// </summary>
        public void SetDatabaseDefaults() { }
    }

    public class RegAppTableRecord : DBObject
    {
        public string Name { get; set; }
    }

    public class RegAppTable : DBObject
    {
        readonly List<RegAppTableRecord> records = new List<RegAppTableRecord>();
        public bool Has(string name) => records.Any(r => string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase));
        public ObjectId Add(RegAppTableRecord record)
        {
            records.Add(record);
            return record.ObjectId;
        }
    }

    /// <summary>A space of the drawing; listing it gives its entities' ids in the order they were appended.</summary>
    public class BlockTableRecord : DBObject, IEnumerable<ObjectId>
    {
        readonly List<Entity> entities = new List<Entity>();
        readonly RegAppTable regApps;

        internal BlockTableRecord(RegAppTable regApps) { this.regApps = regApps; }

        /// <summary>
        /// Refuses an entity whose XData names an application that the RegAppTable lacks, or holds
        /// anything but a string in a 1000 or 1001 group.
        /// </summary>
        public ObjectId AppendEntity(Entity entity)
        {
            foreach (TypedValue value in entity.XData?.AsArray() ?? new TypedValue[0])
            {
                if ((value.TypeCode == 1000 || value.TypeCode == 1001) && !(value.Value is string))
                    throw new InvalidOperationException("eInvalidInput: group " + value.TypeCode + " holds no string");
                if (value.TypeCode == 1001 && !regApps.Has((string) value.Value))
                    throw new InvalidOperationException("eRegappIdNotFound: " + value.Value);
            }
            entities.Add(entity);
            return entity.ObjectId;
        }

        public IEnumerator<ObjectId> GetEnumerator() => entities.Select(e => e.ObjectId).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Database
    {
        readonly RegAppTable regApps = new RegAppTable();

        public Database() { CurrentSpaceId = new BlockTableRecord(regApps).ObjectId; }
        public ObjectId RegAppTableId => regApps.ObjectId;
        public ObjectId CurrentSpaceId { get; }
        public TransactionManager TransactionManager { get; } = new TransactionManager();
    }

    public class TransactionManager
    {
        public Transaction StartTransaction() => new Transaction();
    }

    /// <summary>Changes take effect at once here; Commit and Dispose have nothing left to do.</summary>
    public class Transaction : IDisposable
    {
        /// <summary>
        /// The mode is ignored here, whereas AutoCAD refuses changes to an object opened ForRead.
        /// </summary>
        public DBObject GetObject(ObjectId id, OpenMode mode) => id.Target;
        public void AddNewlyCreatedDBObject(DBObject obj, bool add) { }
        public void Commit() { }
        public void Dispose() { }
    }
}
