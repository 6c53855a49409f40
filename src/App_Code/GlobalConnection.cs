/*
 * Returns the connection string named WRLJOB from the application's configuration on every call.
 */
using System.Configuration;

namespace WRLJOB
{
    public class GlobalConnection
    {
        //Connection String From Web.config
        public static string common()
        {
            return ConfigurationManager.ConnectionStrings["WRLJOB"].ConnectionString;
        }
    }
}
