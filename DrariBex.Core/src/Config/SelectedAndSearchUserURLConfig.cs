/*
 * Builds the user search, school list and school org-tree paths by prefixing
 * MainConstantConfig.SERVER_CONTEXTPATH on every read.
 */
namespace DrariBex.Core.Config
{
    public class SelectedAndSearchUserURLConfig
    {

        public static string SearchUserURL { get { return MainConstantConfig.SERVER_CONTEXTPATH + "/department/teahcer/query.do"; } }
        public static string GetAllSchoolListURL { get { return MainConstantConfig.SERVER_CONTEXTPATH + "/department/school.do"; } }
        public static string GetSchoolOrgTreeURL { get { return MainConstantConfig.SERVER_CONTEXTPATH + "/department/list.do"; } }
        
    }
}
