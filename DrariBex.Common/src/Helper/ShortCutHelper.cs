/*
 * Creates, removes and renames Windows shortcut (.lnk) files on the desktop and in the Start menu.
 * Creation goes through the Windows Script Host shell COM object: CreateShortcut opens a shortcut
 * object for a path, its properties are set, and Save writes the file. The desktop and Start menu
 * helpers only work out the folder and pass the rest to CreateShortcut, while the uninstall
 * shortcut sets its own msiexec target and arguments. Renaming either moves a named desktop file
 * or searches the desktop for the shortcut that points at the running executable.
 */
using System;
using IWshRuntimeLibrary;
using System.IO;
using File = System.IO.File;
namespace DrariBex.Common.Helper
{
    /// <summary>
    /// 快捷方式帮助类
    /// </summary>
    public static class ShortCutHelper
    {
        /// <summary>
        /// 创建快捷方式并保存到指定目录中
        /// </summary>
        /// <param name="directory">要保存的目录</param>
        /// <param name="shortcutName">快捷方式名称</param>
        /// <param name="targetPath">目标目录</param>
        /// <param name="description">注释</param>
        /// <param name="iconLocation">图标目录</param>
        public static void CreateShortcut(string directory, string shortcutName, string targetPath, string description = null, string iconLocation = null)
        {
            // The folder, with any missing parent folders, is created before the shortcut is saved
            // into it.
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
            // ".lnk" is appended to shortcutName, so the name is passed without an extension.
            string shortcutPath = Path.Combine(directory, string.Format("{0}.lnk", shortcutName));
            WshShell shell = new WshShell();
            IWshShortcut shortcut = (IWshShortcut)shell.CreateShortcut(shortcutPath);//创建快捷方式对象
            shortcut.TargetPath = targetPath;//指定目标路径
            // The start folder is the target's own folder, so a program started from the shortcut
            // resolves relative paths next to itself.
            shortcut.WorkingDirectory = Path.GetDirectoryName(targetPath);//设置起始位置
            shortcut.WindowStyle = 1;//设置运行方式，默认为常规窗口
            shortcut.Description = description;//设置备注
            // With no icon given, the target's own icon is used.
            shortcut.IconLocation = string.IsNullOrWhiteSpace(iconLocation) ? targetPath : iconLocation;//设置图标路径
            shortcut.Save();//保存快捷方式
        }

        /// <summary>
        /// 创建快捷方式到桌面
        /// </summary>
        /// <param name="shortcutName">快捷方式文件名</param>
        /// <param name="targetPath">目录路径</param>
        /// <param name="description">悬停文字</param>
        /// <param name="iconLocation">图标路径</param>
        public static void CreateShortcutOnDesktop(string shortcutName, string targetPath, string description = null, string iconLocation = null)
        {
            //桌面的地址
            string desktop = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            CreateShortcut(desktop, shortcutName, targetPath, description, iconLocation);

        }

        /// <summary>
        /// 创建快捷方式到开始菜单
        /// </summary>
        /// <param name="parentPath">开始菜单中的目录</param>
        /// <param name="shortcutName">快捷方式文件名</param>
        /// <param name="targetPath">目录路径</param>
        /// <param name="description">悬停文字</param>
        /// <param name="iconLocation">图标路径</param>
        public static void CreateShortcutOnStartMenu(string parentPath, string shortcutName, string targetPath, string description = null, string iconLocation = null)
        {
            //开始菜单目录
            string directory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.StartMenu), parentPath);
            // The folder comes from Path.Combine, so an absolute parentPath replaces the Start
            // menu folder instead of nesting under it.
            CreateShortcut(directory, shortcutName, targetPath, description, iconLocation);
        }

        /// <summary>
        /// 创建快捷方式到开始菜单以便卸载当前程序
        /// </summary>
        /// <param name="parentPath">开始菜单中的目录</param>
        /// <param name="shortcutName">快捷方式文件名</param>
        /// <param name="ProductCode">安装包的产品代码</param>
        public static void CreateUninstallShortcut(string parentPath, string shortcutName, string ProductCode)
        {
            //开始菜单目录
            string directory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.StartMenu), parentPath);
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
            string shortcutPath = Path.Combine(directory, string.Format("{0}.lnk", shortcutName));
            WshShell shell = new WshShell();
            IWshShortcut shortcut = (IWshShortcut)shell.CreateShortcut(shortcutPath);//创建快捷方式对象
            // The shortcut runs msiexec from the system folder with "/x" and the product code,
            // which uninstalls that installed package.
            shortcut.TargetPath = Path.Combine(Environment.SystemDirectory, @"msiexec.exe");//指定目标路径
            shortcut.WorkingDirectory = Environment.SystemDirectory;//设置起始位置
            shortcut.WindowStyle = 1;//设置运行方式，默认为常规窗口
            shortcut.Description = "";//设置备注
            // Reads back the target just assigned, so the icon is msiexec's own.
            shortcut.IconLocation = shortcut.TargetPath;//设置图标路径
            shortcut.Arguments = "/x " + ProductCode;
            shortcut.Save();//保存快捷方式
        }

        /// <summary>
        /// 从桌面删除快捷方式
        /// </summary>
        /// <param name="shortcutName">快捷方式名，不带路径名</param>
        public static void DeleteShortcutOnDesktop(string shortcutName)
        {
            string shortcutPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), string.Format("{0}.lnk", shortcutName));
            // Deleting only when the file is present makes repeated calls do nothing.
            if (File.Exists(shortcutPath))
            {
                File.Delete(shortcutPath);
            }
        }

        /// <summary>
        /// 从开始菜单中删除目录
        /// </summary>
        public static void DeleteShortcutPathOnStartMenu(string parentPath)
        {
            string directory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.StartMenu), parentPath);
            if (Directory.Exists(directory))
            {
                // Deletes the folder recursively, with every shortcut and subfolder in it.
                Directory.Delete(directory, true);
            }
        }


        /// <summary>
        /// 重命名桌面快捷方式
        /// </summary>
        /// <param name="oldName">旧名称</param>
        /// <param name="newName">新名称</param>
        public static void RenameShortCut(string oldName, string newName)
        {
            string desktop = System.Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            // Names are joined as given with no ".lnk" added, so callers pass the full file name
            // with its extension.
            string oldDesktop = desktop + @"\" + oldName;
            string newDesktop = desktop + @"\" + newName;
            // Nothing happens when the new name is taken or the old one is missing, so an existing
            // file is never overwritten.
            if (!File.Exists(newDesktop) && File.Exists(oldDesktop))
            {
                File.Move(oldDesktop, newDesktop);
            }
        }

        /// <summary>
        /// 重命名快捷方式
        /// </summary>
        /// <param name="newName">可执行文件的新名称（不带扩展名）</param>
        public static void RenameShortCut(string newName)
        {
            string desktopDirectory = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            DirectoryInfo dic = new DirectoryInfo(desktopDirectory);
            string newPath = desktopDirectory + @"\" + newName;
            string oldFullName = null;
            // newName is joined as given, without ".lnk", and the search runs only when that name
            // is free.
            if (!File.Exists(newPath))
            {
                FileInfo[] fileNames = dic.GetFiles("*.lnk");
                WshShell shell = new WshShell();
                foreach (FileInfo file in fileNames)
                {
                    try
                    {
                        // CreateShortcut on an existing .lnk loads it so TargetPath can be read;
                        // any shortcut that fails to load is skipped by the empty catch.
                        IWshShortcut shortCut = (IWshShortcut)shell.CreateShortcut(file.FullName);
                        // The first shortcut whose target equals the running executable's path
                        // wins; the string comparison is exact and case-sensitive.
                        if (shortCut.TargetPath == System.Windows.Forms.Application.ExecutablePath)
                        {
                            oldFullName = file.FullName;
                            break;
                        }
                    }
                    catch { }
                }
                // When no shortcut points at this executable, nothing is moved.
                if (!string.IsNullOrWhiteSpace(oldFullName))
                {
                    File.Move(oldFullName, newPath);
                }
            }


        }



    }
}
