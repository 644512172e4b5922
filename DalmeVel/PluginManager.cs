/*
 * Loads plugin assemblies from files named relative to the process's current directory and keeps
 * the objects they yield in static fields that other code reads. Each of the four load methods
 * takes the same path: build the file path, return quietly when the file is absent, load the
 * assembly, scan every type it defines, and create an instance of each type whose interfaces
 * include a plugin interface matched by full name. Three of the methods keep one window plugin
 * each in its own field, so a later matching type overwrites an earlier one. LoadMainWindowPlugin
 * appends to a shared list instead. Two of the methods can also replace the shared
 * CustomerManager, so whichever of them runs last sets it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using DalmeVel.Ui;
using DalmeVel.Utilities;

namespace DalmeVel
{
    /// <summary>
    /// 插件管理类。
    /// </summary>
    public class PluginManager
    {
        /// <summary>
        /// 主窗口插件。
        /// </summary>
        public static IPlugin FiscalAssistantMainWindow;
        /// <summary>
        /// Set only by LoadInitToolsPlugin, and null until that method finds a matching type.
        /// </summary>
        public static IPlugin InitToolsMainWindow;
        /// <summary>
        /// Set by LoadCustomerInfoPlugin; when the assembly has several matching types it holds the
        /// instance of the last one scanned.
        /// </summary>
        public static IPlugin CustomerInfoMainWindow;
        /// <summary>
        /// （重构后）主窗口插件列表。
        /// </summary>
        public static List<IPlugin> MainWindows = new List<IPlugin>();

        /// <summary>
        /// 客户管理类。
        /// </summary>
        public static ICustomerManager CustomerManager;

        /// <summary>
        /// The private constructor stops instances from being made, since every member is static.
        /// </summary>
        private PluginManager()
        {
        }

        /// <summary>
        /// 加载插件。
        /// </summary>
        /// <param name="assemblyName"></param>
        public static void LoadCustomerInfoPlugin(string assemblyName)
        {
            // The whole load sits in one try block, so an error in any step, from loading the file
            // to running a plugin constructor, stops the scan; fields already assigned earlier in
            // the loop keep their new values.
            try
            {
                // 取得插件路径。
                var pluginPath = Path.Combine(Environment.CurrentDirectory, assemblyName);
                // A missing file is not treated as an error: the method returns without logging,
                // and the fields keep whatever they held before.
                if (!File.Exists(pluginPath))
                {
                    return;
                }

                // 加载插件文件。
                var pluginAssembly = Assembly.LoadFile(pluginPath);
                // GetTypes lists every type in the assembly and throws if any of them cannot be
                // loaded; the catch below logs that failure.
                var types = pluginAssembly.GetTypes();

                // 创建插件的实例对象。
                foreach (var type in types)
                {
                    // 加载客户管理插件。
                    if (type.GetInterface("DalmeVel.ICustomerManager") != null)
                    {
                        CustomerManager = (ICustomerManager)Activator.CreateInstance(type);
                    }

                    // 加载主窗口插件。
                    if (type.GetInterface("DalmeVel.Ui.IPlugin") != null)
                    {
                        // A type that implements both interfaces is instantiated twice, so
                        // CustomerManager and this field hold separate objects.
                        CustomerInfoMainWindow = (IPlugin)Activator.CreateInstance(type);
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, appended directly after the tag text with
                // no separator.
                Logger.WriteLog(LogLevel.Error, "DalmeVel,PluginManager,LoadCustomerInfoPlugin" + ex.Message);
            }
        }

        /// <summary>
        /// Follows the same steps as LoadCustomerInfoPlugin but looks only for window plugins; with
        /// several matching types, the last one in GetTypes order wins.
        /// </summary>
        public static void LoadInitToolsPlugin(string assemblyName)
        {
            try
            {
                // 取得插件路径。
                var pluginPath = Path.Combine(Environment.CurrentDirectory, assemblyName);
                if (!File.Exists(pluginPath))
                {
                    return;
                }

                // 加载插件文件。
                var pluginAssembly = Assembly.LoadFile(pluginPath);
                var types = pluginAssembly.GetTypes();

                // 创建插件的实例对象。
                foreach (var type in types)
                {
                    // 加载主窗口插件。
                    if (type.GetInterface("DalmeVel.Ui.IPlugin") != null)
                    {
                        InitToolsMainWindow = (IPlugin)Activator.CreateInstance(type);
                    }

                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogLevel.Error, "DalmeVel,PluginManager,LoadInitToolsPlugin" + ex.Message);
            }
        }


        /// <summary>
        /// Fills FiscalAssistantMainWindow by the same steps; an earlier value survives when the
        /// file is missing or no type matches.
        /// </summary>
        public static void LoadFiscalAssistantPlugin(string assemblyName)
        {
            try
            {
                // 取得插件路径。
                var pluginPath = Path.Combine(Environment.CurrentDirectory, assemblyName);
                if (!File.Exists(pluginPath))
                {
                    return;
                }

                // 加载插件文件。
                var pluginAssembly = Assembly.LoadFile(pluginPath);
                var types = pluginAssembly.GetTypes();

                // 创建插件的实例对象。
                foreach (var type in types)
                {
                    // 加载主窗口插件。
                    if (type.GetInterface("DalmeVel.Ui.IPlugin") != null)
                    {
                        FiscalAssistantMainWindow = (IPlugin)Activator.CreateInstance(type);
                    }

                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogLevel.Error, "DalmeVel,PluginManager,LoadFiscalAssistantPlugin" + ex.Message);
            }
        }

        /// <summary>
        /// 加载主窗口插件。
        /// </summary>
        /// <param name="assemblyName"></param>
        public static void LoadMainWindowPlugin(string assemblyName)
        {
            try
            {
                // 取得插件路径。
                var pluginPath = Path.Combine(Environment.CurrentDirectory, assemblyName);
                if (!File.Exists(pluginPath))
                {
                    return;
                }

                // 加载插件文件。
                var pluginAssembly = Assembly.LoadFile(pluginPath);
                var types = pluginAssembly.GetTypes();

                // 创建插件的实例对象。
                foreach (var type in types)
                {
                    // 加载客户管理插件。
                    if (type.GetInterface("DalmeVel.ICustomerManager") != null)
                    {
                        CustomerManager = (ICustomerManager)Activator.CreateInstance(type);
                    }

                    // 加载主窗口插件。
                    if (type.GetInterface("DalmeVel.Ui.IPlugin") != null)
                    {
                        // Each call adds rather than replaces, so loading the same assembly twice
                        // puts two instances of each window type in the list.
                        MainWindows.Add((IPlugin)Activator.CreateInstance(type));
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogLevel.Error, "DalmeVel,PluginManager,LoadMainWindowPlugin" + ex.Message);
            }
        }
    }
}
