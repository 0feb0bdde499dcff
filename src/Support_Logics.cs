/*
 * Holds the block folders and the support and brace block and file names, and loads a named block
 * definition on demand. The dynamic folder comes from the saved BlockPath setting when that is
 * non-empty, and from a fixed default otherwise; all the names are fixed. LoadBlockDefinition
 * first looks for the definition already in the drawing and reads the file only when it is absent,
 * so once a block is defined, later calls skip the file.
 */
using System.IO;
using Autodesk.AutoCAD.DatabaseServices;
using Block_Functions;
using Autodesk.AutoCAD.Geometry;

namespace CB_Tool
{
    class Support_Logics
    {
        public string DynamicBlockPath { get; private set; }
        public string StaticBlockPath { get; private set; }
        public string StandardDynamicSupportFileName { get; private set; }
        public string StandardDynamicSupportBlockName { get; private set; }
        public string StandardDynamicBraceFileName { get; private set; }
        public string StandardDynamicBraceBlockName { get; private set; }

        public Support_Logics()
        {
            // A null or empty setting falls back to the built-in folder; a whitespace-only setting
            // is used as given.
            this.DynamicBlockPath = !string.IsNullOrEmpty(Properties.Settings.Default.BlockPath) ? Properties.Settings.Default.BlockPath : @"P:\Acad-Data\Airport_Symbols\Standard\BrilaRex\Block library\BrilaRexSupport\SupportDynamic";
            this.StaticBlockPath = @"P:\Acad-Data\Airport_Symbols\Standard\BrilaRex\Block library\BrilaRexSupport\SupportStatic";
            // File names differ from the block names they contain. Callers append ".dwg" to a file
            // name and look up the block by its block name.
            this.StandardDynamicSupportFileName = @"DYN_CB_SUP_2C_W1100";
            this.StandardDynamicSupportBlockName = @"CB_SUP_2C_W1100";
            this.StandardDynamicBraceFileName = @"DYN_CB_SUP_CROSS-BRACE_045x140_CABLE";
            this.StandardDynamicBraceBlockName = "CB_SUP_CROSS-BRACE_045x140_CABLE";
        }

        
        /// <summary>
        /// Returns ObjectId.Null when the block is not in the drawing and the file does not exist.
        /// After a load it can still be Null if the file defines no block by that name.
        /// </summary>
        public ObjectId LoadBlockDefinition(string blockName, string externalFilePath)
        {
            ObjectId supportBlockDefinition = Block_Handler.GetBlockDefinition(blockName);
            if(supportBlockDefinition==ObjectId.Null)
            {
                FileInfo fileInfo = new FileInfo(externalFilePath);
                if (!fileInfo.Exists)
                    return ObjectId.Null;

                // Loads the block definitions in the file, then the name is looked up again to get
                // the id.
                Block_Handler.LoadBlockDefinitionsInsideFile(fileInfo);
                supportBlockDefinition = Block_Handler.GetBlockDefinition(blockName);
            }
            return supportBlockDefinition;
        }
        
        public Matrix3d CalculateMatrix(MechanicalConnector outConnector, MechanicalConnector inConnector)
        {

            return Matrix3d.Identity;
        }
       
    }
}
