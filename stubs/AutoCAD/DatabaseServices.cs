// Stand-in for the host's API (Autodesk.AutoCAD.DatabaseServices): a drawing database read from the
// stand-in's XML drawing format (see the README), its objects and transactions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum OpenMode { ForRead, ForWrite }

    public enum DuplicateRecordCloning { Ignore = 1 }

    public enum DxfCode { Text = 1 }

    public readonly record struct ObjectId
    {
        internal DBObject Object { get; init; }

        public static ObjectId Null { get { return default; } }
    }

    public class ObjectIdCollection : List<ObjectId> { }

    public class IdMapping { }

    public static class HostApplicationServices
    {
        public static Database WorkingDatabase { get; set; }
    }

    public class TransactionManager
    {
        public Transaction StartTransaction() { return new Transaction(); }
    }

    /// <summary>Objects are changed in place; a transaction only hands them out.</summary>
    public class Transaction : IDisposable
    {
        /// <summary>
        /// The open mode is ignored and no check is made, so ObjectId.Null gives null here, whereas
        /// AutoCAD throws for a null or erased id.
        /// </summary>
        public DBObject GetObject(ObjectId id, OpenMode mode) { return id.Object; }

        public void AddNewlyCreatedDBObject(DBObject obj, bool add) { }

        public void Commit() { }

        /// <summary>
        /// Disposing without Commit undoes nothing here, whereas AutoCAD aborts the transaction and
        /// rolls its changes back.
        /// </summary>
        public void Dispose() { }
    }

    public class Database : IDisposable
    {
        readonly Dictionary<long, DBObject> objects = new Dictionary<long, DBObject>();
        readonly BlockTable blockTable = new BlockTable();
        /// <summary>
        /// There is no paper space, so CurrentSpaceId is always model space, whereas AutoCAD
        /// returns whichever space is active.
        /// </summary>
        readonly BlockTableRecord modelSpace = new BlockTableRecord { Name = "*Model_Space" };

        public Database(bool buildDefaultDrawing, bool noDocument)
        {
            blockTable.Database = modelSpace.Database = this;
            blockTable.Records.Add(modelSpace.Name, modelSpace.ObjectId);
        }

        public TransactionManager TransactionManager { get; } = new TransactionManager();
        public ObjectId BlockTableId { get { return blockTable.ObjectId; } }
        public ObjectId CurrentSpaceId { get { return modelSpace.ObjectId; } }

        /// <summary>
        /// The share option, conversion flag and password are ignored.
        /// </summary>
        public void ReadDwgFile(string fileName, FileShare shareOption, bool allowCPConversion, string password)
        {
            foreach (XElement element in XElement.Load(fileName).Elements())
            {
                if (element.Name == "Block")
                    ReadBlock(element);
                else
                    ReadEntity(element, modelSpace);
            }
        }

        /// <summary>Copies the given block definitions into the owner's database, re-reading each one's source.</summary>
        public void WblockCloneObjects(ObjectIdCollection ids, ObjectId ownerId, IdMapping mapping, DuplicateRecordCloning cloning, bool deferTranslation)
        {
            // The mapping, cloning mode and defer flag are ignored, so the IdMapping stays empty,
            // whereas AutoCAD fills it with source and clone ids; only block records are copied,
            // and a name the target already has is kept, as with Ignore.
            Database target = ownerId.Object.Database;
            foreach (BlockTableRecord block in ids.Select(id => id.Object).OfType<BlockTableRecord>())
            {
                if (block.Source != null && !target.blockTable.Has(block.Name))
                    target.ReadBlock(block.Source);
            }
        }

        public void Dispose() { }

        /// <summary>The object a user typed the handle of, or null.</summary>
        internal DBObject Find(string handle)
        {
            return long.TryParse(handle, out long key) && objects.TryGetValue(key, out DBObject obj) ? obj : null;
        }

        internal T Add<T>(T obj) where T : DBObject
        {
            obj.Database = this;
            // Handles count up from 1 in decimal, whereas AutoCAD handles are hexadecimal.
            obj.Handle = objects.Count + 1;
            objects.Add(obj.Handle, obj);
            return obj;
        }

        void ReadBlock(XElement element)
        {
            BlockTableRecord block = Add(new BlockTableRecord { Name = (string)element.Attribute("Name"), IsFromExternalReference = (bool?)element.Attribute("Xref") ?? false, Source = element });
            blockTable.Records[block.Name] = block.ObjectId;
            foreach (XElement child in element.Elements())
            {
                if (child.Name == "Property")
                {
                    string value = (string)child.Attribute("Value");
                    block.Properties.Add((string)child.Attribute("Name"), double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double number) ? number : value);
                }
                else
                {
                    ReadEntity(child, block);
                }
            }
        }

        void ReadEntity(XElement element, BlockTableRecord owner)
        {
            if (element.Name == "Insert")
            {
                owner.AppendEntity(new BlockReference(new Point3d(), blockTable[(string)element.Attribute("Block")]) { BlockTransform = new Matrix3d(Numbers(element, "Transform")) });
            }
            else if (element.Name == "Point")
            {
                double[] xyz = Numbers(element, "Position");
                DBPoint point = new DBPoint(new Point3d(xyz[0], xyz[1], xyz[2]));
                owner.AppendEntity(point);
                foreach (XElement record in element.Elements("Xrecord"))
                {
                    if (point.ExtensionDictionary == ObjectId.Null)
                        point.ExtensionDictionary = Add(new DBDictionary()).ObjectId;
                    Xrecord xrecord = Add(new Xrecord { Data = new ResultBuffer(new TypedValue((int)DxfCode.Text, string.Concat(record.Nodes()))) });
                    ((DBDictionary)point.ExtensionDictionary.Object).SetAt((string)record.Attribute("Key"), xrecord);
                }
            }
        }

        /// <summary>The attribute's numbers, separated by spaces or commas.</summary>
        static double[] Numbers(XElement element, string attribute)
        {
            return ((string)element.Attribute(attribute)).Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(n => double.Parse(n, CultureInfo.InvariantCulture)).ToArray();
        }
    }

    public abstract class DBObject
    {
        public ObjectId ObjectId { get { return new ObjectId { Object = this }; } }
        public long Handle { get; internal set; }
        public Database Database { get; internal set; }
        public ObjectId ExtensionDictionary { get; internal set; }
    }

    public abstract class Entity : DBObject { }

    public class DBPoint : Entity
    {
        public DBPoint(Point3d position) { Position = position; }

        public Point3d Position { get; set; }
    }

    public class BlockTable : DBObject, IEnumerable<ObjectId>
    {
        internal readonly Dictionary<string, ObjectId> Records = new Dictionary<string, ObjectId>(StringComparer.OrdinalIgnoreCase);

        public ObjectId this[string name] { get { return Records[name]; } }

        public bool Has(string name) { return Records.ContainsKey(name); }

        public IEnumerator<ObjectId> GetEnumerator() { return Records.Values.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class BlockTableRecord : DBObject, IEnumerable<ObjectId>
    {
        readonly List<ObjectId> entities = new List<ObjectId>();
        internal readonly Dictionary<string, object> Properties = new Dictionary<string, object>();
        internal XElement Source;

        public string Name { get; set; }
        public bool IsFromExternalReference { get; internal set; }

        public ObjectId AppendEntity(Entity entity)
        {
            entities.Add(Database.Add(entity).ObjectId);
            return entity.ObjectId;
        }

        public IEnumerator<ObjectId> GetEnumerator() { return entities.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>A reference gets its block's dynamic properties, at their default values, when it is made.</summary>
    public class BlockReference : Entity
    {
        public BlockReference(Point3d position, ObjectId blockTableRecord)
        {
            BlockTableRecord = blockTableRecord;
            BlockTransform = Matrix3d.Displacement(new Point3d().GetVectorTo(position));
            foreach (KeyValuePair<string, object> property in ((BlockTableRecord)blockTableRecord.Object).Properties)
                DynamicBlockReferencePropertyCollection.Add(new DynamicBlockReferenceProperty(property.Key) { Value = property.Value });
        }

        public ObjectId BlockTableRecord { get; }
        public Matrix3d BlockTransform { get; set; }
        public Point3d Position { get { return BlockTransform.CoordinateSystem3d.Origin; } }
        public string Name { get { return ((BlockTableRecord)BlockTableRecord.Object).Name; } }
        public DynamicBlockReferencePropertyCollection DynamicBlockReferencePropertyCollection { get; } = new DynamicBlockReferencePropertyCollection();
    }

    public class DynamicBlockReferencePropertyCollection : List<DynamicBlockReferenceProperty> { }

    public class DynamicBlockReferenceProperty
    {
        public DynamicBlockReferenceProperty(string propertyName) { PropertyName = propertyName; }

        public string PropertyName { get; }
        /// <summary>
        /// Any value is accepted here, whereas AutoCAD refuses read-only properties, values of the
        /// wrong type and values outside the allowed list, such as an unknown visibility state.
        /// </summary>
        public object Value { get; set; }
    }

    public class DBDictionary : DBObject
    {
        readonly Dictionary<string, ObjectId> entries = new Dictionary<string, ObjectId>(StringComparer.OrdinalIgnoreCase);

        public bool Contains(string key) { return entries.ContainsKey(key); }

        public ObjectId GetAt(string key) { return entries[key]; }

        public ObjectId SetAt(string key, DBObject value) { return entries[key] = value.ObjectId; }
    }

    public class Xrecord : DBObject
    {
        public ResultBuffer Data { get; set; }
    }

    public class ResultBuffer : List<TypedValue>
    {
        public ResultBuffer(params TypedValue[] values) : base(values) { }
    }

    public readonly record struct TypedValue(int TypeCode, object Value);
}
