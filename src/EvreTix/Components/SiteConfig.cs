/*
 * Loads settings by XML-deserializing a file in the site's Config folder.
 */
using System.IO;
using System.Web;
using System.Xml.Serialization;

namespace EvreTix.Components
{
    public static class SiteConfig
    {
        public static SiteOption SiteOption
        {
            // Reads and parses Site.config again on every access, so edits apply at once. A
            // missing file throws.
            get { return Load<SiteOption>("Site.config"); }
        }

        /// <summary>
        /// 读站点根下 Config 目录中的设置文件
        /// </summary>
        internal static T Load<T>(string file)
        {
            using (FileStream stream = File.OpenRead(HttpRuntime.AppDomainAppPath + "Config/" + file))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
            }
        }
    }
}
