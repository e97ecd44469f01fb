/*
 * Reads and writes keys of a Windows INI file through the kernel32 private-profile functions,
 * using the path given at construction.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace INITools
{
  public class INIFile
  {
    public string path;
    
    [DllImport("kernel32", EntryPoint = "WritePrivateProfileString")]
    private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);
    
    [DllImport("kernel32", EntryPoint = "GetPrivateProfileString")]
    private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

    public INIFile(string INIPath)
    {
      this.path = INIPath;
    }

    public void IniWriteValue(string Section, string Key, string Value)
    {
      INIFile.WritePrivateProfileString(Section, Key, Value, this.path);
    }

    public string IniReadValue(string Section, string Key)
    {
      // Values are read into a 255-character buffer, so longer values come back truncated; a
      // missing key or file gives the empty default.
      StringBuilder retVal = new StringBuilder(255);
      int privateProfileString = INIFile.GetPrivateProfileString(Section, Key, "", retVal, 255, this.path);
      return retVal.ToString();
    }
  }
}
