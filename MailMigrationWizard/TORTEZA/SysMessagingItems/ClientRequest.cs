/*
 * Defines a set of string constants, each starting with a colon, that serve as fixed request
 * names; the class holds no state and its only member besides the constants is an empty
 * constructor.
 */
namespace TORTEZA.SysMessagingItems
{
    public class ClientRequest
    {
        /// <summary>
        /// Being public const, these values are copied into any assembly that references them, so
        /// changing one requires rebuilding those callers.
        /// </summary>
        public const string INDEX                   = ":INDEX";
        public const string RESET                   = ":ResetVariables";
        public const string LOAD_DLL                = ":LoadDll";
        public const string SEARCH                  = ":Search";
        public const string CREATE                  = ":CreateInstance";
        public const string IS_INSTANTIATED         = ":IsSearchObjectInstantiated";
        public const string GETLIST_OF_FIELDS       = ":GetListOfFieldsForIndexing";
        public const string GETLIST_FROM_XML        = ":GetDllNameAndCategoryFromXmlFile";
        public const string PARAMS                  = ":PARAMS";

        /// <summary>
        /// Empty constructor.
        /// </summary>
        public ClientRequest() { /* Do not remove. */ }
    }
}
