/*
 * Reads and writes appSettings entries in the executable's configuration file.
 */
using System.Configuration;

namespace BraroVel {
    public class SettingIO {
        /// <summary>        
        /// 读出相应key的AppSettings值。        
        /// </summary>        
        /// <param name="key">要读出值的key</param>        
        /// <returns>key的值</returns>        
        public static string read(string key) {
            // Returns null when the key is absent; the section is cached, so a value saved by
            // write is not seen here until refresh runs.
            return ConfigurationManager.AppSettings[key];
        }
        /// <summary>        
        /// 写入相应key的AppSettings值。        
        /// </summary>        
        /// <param name="key">要读出值的key</param>     
        /// <param name="strValue">要写入的值</param>   
        public static void write(string key, string strValue) {
            // An existing key has its value overwritten and a missing one is added, so repeated
            // writes never create duplicates.
            Configuration configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            if (configuration.AppSettings.Settings[key] == null) {
                configuration.AppSettings.Settings.Add(key, strValue);
            } else {
                configuration.AppSettings.Settings[key].Value = strValue;
            }
            // Writes only the modified parts to disk; the cached copy that read uses stays stale
            // until refresh.
            configuration.Save(ConfigurationSaveMode.Modified);
        }
        /// <summary>        
        /// 刷新AppSettings值。        
        /// </summary>        
        public static void refresh() {
            ConfigurationManager.RefreshSection("appSettings");
        }

    }
}
