using System.Text;
using Autodesk.AutoCAD.DatabaseServices;

namespace Xrecord_Functions
{
    public static class Xrecord_Handler
    {
        /// <summary>
        /// The text of the Xrecord under key in the object's extension dictionary, its strings
        /// joined. Null when the object has no extension dictionary or no such key.
        /// </summary>
        public static string GetXrecordAsString(ObjectId id, string key)
        {
            Database db = HostApplicationServices.WorkingDatabase;

            using (Transaction transaction = db.TransactionManager.StartTransaction())
            {
                try
                {
                    DBObject obj = transaction.GetObject(id, OpenMode.ForRead);
                    if (obj.ExtensionDictionary == ObjectId.Null)
                        return null;
                    DBDictionary dictionary = (DBDictionary)transaction.GetObject(obj.ExtensionDictionary, OpenMode.ForRead);
                    if (!dictionary.Contains(key))
                        return null;
                    Xrecord xrecord = (Xrecord)transaction.GetObject(dictionary.GetAt(key), OpenMode.ForRead);
                    StringBuilder sb = new StringBuilder();
                    foreach (TypedValue value in xrecord.Data)
                        sb.Append(value.Value);
                    return sb.ToString();
                }
                finally
                {
                    transaction.Commit();
                }
            }
        }
    }
}
