using System.IO;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Block_Functions
{
    /// <summary>
    /// Block definitions and references in the working database.
    /// </summary>
    public static class Block_Handler
    {
        /// <summary>
        /// The block table's record of that name, or Null.
        /// </summary>
        public static ObjectId GetBlockDefinition(string blockName)
        {
            Database db = HostApplicationServices.WorkingDatabase;

            using (Transaction transaction = db.TransactionManager.StartTransaction())
            {
                BlockTable blockTable = (BlockTable)transaction.GetObject(db.BlockTableId, OpenMode.ForRead);
                ObjectId id = blockTable.Has(blockName) ? blockTable[blockName] : ObjectId.Null;
                transaction.Commit();
                return id;
            }
        }

        /// <summary>
        /// Copies every block definition of the file into the working database, keeping the
        /// definitions it already has.
        /// </summary>
        public static void LoadBlockDefinitionsInsideFile(FileInfo file)
        {
            Database db = HostApplicationServices.WorkingDatabase;

            using (Database source = new Database(false, true))
            {
                source.ReadDwgFile(file.FullName, FileShare.Read, true, "");
                ObjectIdCollection ids = new ObjectIdCollection();
                using (Transaction transaction = source.TransactionManager.StartTransaction())
                {
                    BlockTable blockTable = (BlockTable)transaction.GetObject(source.BlockTableId, OpenMode.ForRead);
                    foreach (ObjectId id in blockTable)
                        ids.Add(id);
                    transaction.Commit();
                }
                source.WblockCloneObjects(ids, db.BlockTableId, new IdMapping(), DuplicateRecordCloning.Ignore, false);
            }
        }

        /// <summary>
        /// Appends a reference of the block, placed by matrix, to the current space.
        /// </summary>
        public static ObjectId InsertBlockReference(ObjectId blockId, Matrix3d matrix)
        {
            Database db = HostApplicationServices.WorkingDatabase;

            using (Transaction transaction = db.TransactionManager.StartTransaction())
            {
                BlockTableRecord space = (BlockTableRecord)transaction.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
                BlockReference reference = new BlockReference(new Point3d(), blockId) { BlockTransform = matrix };
                ObjectId id = space.AppendEntity(reference);
                transaction.AddNewlyCreatedDBObject(reference, true);
                transaction.Commit();
                return id;
            }
        }

        public static void SetDynamicProperty(ObjectId id, string propertyName, double value)
        {
            SetProperty(id, propertyName, value);
        }

        /// <summary>
        /// Sets a visibility property to the named state.
        /// </summary>
        public static void SetVisibilityProperty(ObjectId id, string propertyName, string state)
        {
            SetProperty(id, propertyName, state);
        }

        /// <summary>
        /// A name the reference lacks changes nothing.
        /// </summary>
        static void SetProperty(ObjectId id, string propertyName, object value)
        {
            Database db = HostApplicationServices.WorkingDatabase;

            using (Transaction transaction = db.TransactionManager.StartTransaction())
            {
                BlockReference reference = (BlockReference)transaction.GetObject(id, OpenMode.ForWrite);
                foreach (DynamicBlockReferenceProperty property in reference.DynamicBlockReferencePropertyCollection)
                {
                    if (property.PropertyName == propertyName)
                        property.Value = value;
                }
                transaction.Commit();
            }
        }
    }
}
