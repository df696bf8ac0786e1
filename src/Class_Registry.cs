using System;
using System.Windows;
using Microsoft.Win32;

namespace Start_GamingAPP
{
    public class Class_Registry
    {
        private App App_Content = null;
        /// <summary>
        /// Left empty until the constructor fills it with the 64-bit or 32-bit form of the PELRAVEL
        /// root.
        /// </summary>
        private string PELRAVEL_Base_Path = "";
        private string Project_KeyPath = "";
        private RegistryKey Registry_Base = null;
        private RegistryKey Registry_Path = null;

        /// <summary>
        /// 登錄檔功能
        /// </summary>
        /// <param name="App_Content"></param>
        public Class_Registry(App App_Content)
        {
            this.App_Content = App_Content;

            // On 64-bit Windows the 32-bit view path is built by hand, so every project key sits
            // under SOFTWARE\Wow6432Node\PELRAVEL\GamingAPP there and under
            // SOFTWARE\PELRAVEL\GamingAPP otherwise.
            if (Environment.Is64BitOperatingSystem)
                PELRAVEL_Base_Path = @"SOFTWARE\Wow6432Node\PELRAVEL\";
            else
                PELRAVEL_Base_Path = @"SOFTWARE\PELRAVEL\";

            //載入來源檔位置
            Project_KeyPath = PELRAVEL_Base_Path + "GamingAPP";

            // All paths in this class are relative to HKEY_LOCAL_MACHINE. Writes and deletes there
            // need administrator rights, and a refusal ends in the catch, giving false.
            Registry_Base = Registry.LocalMachine;
        }

        #region 外部變數
        /// <summary>
        /// 外部函式 - 讀取 - 登錄檔ItemValue數值
        /// </summary>
        /// <param name="ExternalKeyPath">Item路徑</param>
        /// <param name="KeyName">ItemValue名稱</param>
        /// <returns>ItemValue數值(讀取失敗回傳Empty)</returns>
        public string GetExternalKeyValue(string ExternalKeyPath, string KeyName)
        {
            // The result is the stored value as text, or an empty string on any failure. That
            // includes a missing key, a missing value, and a denied read.
            try
            {
                string ItemValue = "";
                // This path is taken as is under HKEY_LOCAL_MACHINE and is not joined to the
                // GamingAPP project key.
                Registry_Path = Registry_Base.OpenSubKey(ExternalKeyPath);
                if (Registry_Path == null)
                    return "";

                // When the value is absent, GetValue gives null and ToString throws, so the catch
                // returns an empty string.
                ItemValue = Registry_Path.GetValue(KeyName).ToString();
                if (ItemValue == null)
                    return "";

                return ItemValue;
            }
            catch (Exception E)
            {
                return "";
            }
            finally
            {
                // Closes the key that this call opened or created.
                Registry_Path?.Close();
            }
        }
        /// <summary>
        /// 外部函式 - 完整登錄檔路徑 - 儲存 - 登錄檔ItemValue數值
        /// </summary>
        /// <param name="ExternalKeyPath"></param>
        /// <param name="KeyName"></param>
        /// <param name="KeyValue"></param>
        /// <returns></returns>
        public bool SetExternalKeyValue(string ExternalKeyPath, string KeyName, string KeyValue)
        {
            try
            {
                // The key is opened writable because SetValue on a read-only handle throws.
                Registry_Path = Registry_Base.OpenSubKey(ExternalKeyPath, true);
                if (Registry_Path == null)
                {//不存在Item，則需新增
                    // CreateSubKey also creates any missing parent keys along the path.
                    Registry_Path = Registry_Base.CreateSubKey(ExternalKeyPath);
                    if (Registry_Path != null)
                        Registry_Path.SetValue(KeyName, KeyValue);
                    else
                        return false;
                }
                else//存在Item，則直接儲存
                    Registry_Path.SetValue(KeyName, KeyValue);

                return true;
            }
            catch (Exception E)
            {
                return false;
            }
            finally
            {
                // Closes the key that this call opened or created.
                Registry_Path?.Close();
            }
        }
        /// <summary>
        /// 外部函式 - 完整登錄檔路徑 - 刪除 - 登錄檔ItemValue
        /// </summary>
        /// <param name="ExternalKeyPath"></param>
        /// <param name="KeyName"></param>
        /// <returns></returns>
        public bool DeleteExternalKeyValue(string ExternalKeyPath, string KeyName)
        {
            try
            {
                Registry_Path = Registry_Base.OpenSubKey(ExternalKeyPath, true);
                if (Registry_Path == null)
                    return false;

                // DeleteValue throws when the value does not exist, so the method returns false
                // for that case too.
                Registry_Path.DeleteValue(KeyName);
                return true;
            }
            catch (Exception E)
            {
                return false;
            }
            finally
            {
                // Closes the key that this call opened or created.
                Registry_Path?.Close();
            }
        }

        /// <summary>
        /// 外部函式 - 完整登錄檔路徑 - 刪除 - 登錄檔Item
        /// </summary>
        /// <param name="ExternalKeyPath"></param>
        /// <param name="KeyName"></param>
        /// <returns></returns>
        public bool DeleteExternalKeyName(string ExternalKeyPath, string KeyName)
        {
            try
            {
                Registry_Path = Registry_Base.OpenSubKey(ExternalKeyPath, true);
                if (Registry_Path == null)
                    return false;

                // DeleteSubKey throws if the subkey is missing or still has subkeys of its own,
                // and the method then returns false.
                Registry_Path.DeleteSubKey(KeyName);
                return true;
            }
            catch (Exception E)
            {
                return false;
            }
            finally
            {
                // Closes the key that this call opened or created.
                Registry_Path?.Close();
            }
        }
        #endregion

        #region 登錄檔功能
        /// <summary>
        /// 讀取 - 登錄檔ItemValue數值
        /// </summary>
        /// <param name="KeyPath">Item路徑</param>
        /// <param name="KeyName">ItemValue名稱</param>
        /// <returns>ItemValue數值(讀取失敗回傳Empty)</returns>
        public string GetKeyValue(string KeyPath, string KeyName)
        {
            try
            {
                string ItemValue = "";
                // The project root is joined with a backslash. On 32-bit Windows, KeyPath "X"
                // opens SOFTWARE\PELRAVEL\GamingAPP\X.
                Registry_Path = Registry_Base.OpenSubKey(Project_KeyPath + "\\" + KeyPath);
                if (Registry_Path == null)
                    return "";

                // An absent value makes ToString throw. The catch turns that into an empty string,
                // so callers cannot tell absent from empty.
                ItemValue = Registry_Path.GetValue(KeyName).ToString();
                if (ItemValue == null)
                    return "";

                return ItemValue;
            }
            catch (Exception E)
            {
                return "";
            }
            finally
            {
                // Closes the key that this call opened or created.
                Registry_Path?.Close();
            }
        }

        /// <summary>
        /// 儲存 - 登錄檔ItemValue數值，如果不存在則新增
        /// </summary>
        /// <param name="KeyPath">Item路徑</param>
        /// <param name="KeyName">ItemValue名稱</param>
        /// <param name="KeyValue">ItemValue寫入值</param>
        /// <returns>傳回True:儲存成功，傳回False:儲存失敗</returns>
        public bool SetKeyValue(string KeyPath, string KeyName, object KeyValue, RegistryValueKind Kind)
        {
            try
            {
                // The key must be opened writable, because a read-only handle rejects SetValue.
                Registry_Path = Registry_Base.OpenSubKey(Project_KeyPath + "\\" + KeyPath, true);
                if (Registry_Path == null)
                {//不存在Item，則需新增
                    Registry_Path = Registry_Base.CreateSubKey(Project_KeyPath + "\\" + KeyPath);
                    if (Registry_Path != null)
                        Registry_Path.SetValue(KeyName, KeyValue, Kind);
                    else
                        return false;
                }
                else//存在Item，則直接儲存
                    Registry_Path.SetValue(KeyName, KeyValue, Kind);

                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                // Closes the key that this call opened or created.
                Registry_Path?.Close();
            }
        }

        /// <summary>
        /// 刪除 - 登錄檔ItemValue
        /// </summary>
        /// <param name="KeyPath"></param>
        /// <param name="KeyName"></param>
        /// <returns></returns>
        public bool DeleteKeyValue(string KeyPath, string KeyName)
        {
            try
            {
                Registry_Path = Registry_Base.OpenSubKey(Project_KeyPath + "\\" + KeyPath, true);
                if (Registry_Path == null)
                    return false;

                // Deleting a value that does not exist throws, which gives false.
                Registry_Path.DeleteValue(KeyName);
                return true;
            }
            catch (Exception E)
            {
                return false;
            }
            finally
            {
                // Closes the key that this call opened or created.
                Registry_Path?.Close();
            }
        }

        /// <summary>
        /// 刪除 - 登錄檔Item
        /// </summary>
        /// <param name="KeyPath"></param>
        /// <param name="KeyName"></param>
        /// <returns></returns>
        public bool DeleteKeyName(string KeyPath, string KeyName)
        {
            try
            {
                Registry_Path = Registry_Base.OpenSubKey(Project_KeyPath + "\\" + KeyPath, true);
                if (Registry_Path == null)
                    return false;

                // A subkey that still has children cannot be removed this way, and the call
                // returns false.
                Registry_Path.DeleteSubKey(KeyName);
                return true;
            }
            catch (Exception E)
            {
                return false;
            }
            finally
            {
                // Closes the key that this call opened or created.
                Registry_Path?.Close();
            }
        }
        #endregion
    }
}
