/*
 * Adds a prefix to messages before passing them to the Unity console, and copies every console
 * message into a per-launch text file under persistentDataPath/log. Init creates that folder,
 * names the file after the start time, writes a device header, deletes logs at least seven days
 * old, and then subscribes LogCallback to Application.logMessageReceived. Each callback reopens
 * the file in append mode, writes one timestamped line and closes it again, so output from Log and
 * LogError also lands in the file. Destroy unsubscribes.
 */
using System;
using System.IO;
using UnityEngine;
namespace WellaVio
{
    public class LogTool: MonoSingleton<LogTool>
    {
        /// <summary>
        /// Shared by both writers; each method opens a new stream here and closes it before
        /// returning.
        /// </summary>
        private FileStream fs;

        private StreamWriter sw;

        /// <summary>
        /// Set in Init; the writers need it, because FileStream throws on a null path.
        /// </summary>
        public string newlogPath { get; set; }

        public string initTime { get; set; }

        public void Log(string message)
        {
            message = $"[PELDEREN]  {message}";
            Debug.Log(message);
        }

        public void LogError(string message)
        {
            message = $"[PELDEREN Error!!]  {message}";
            Debug.LogError(message);
        }

        private void WriteLogToLocal(string log, LogType type)
        {
            // Append creates the file if it is absent; opening per message means no stream stays
            // open between writes.
            fs = new FileStream(newlogPath, FileMode.Append);
            sw = new StreamWriter(fs);
            if (sw != null)
            {
                sw.WriteLine($"{DateTime.Now} {type} {log}");
            }
            sw?.Close();
            fs?.Close();
        }

        private void WriteInitInfo()
        {
            // Create truncates an existing file, for example one left by a second launch within
            // the same second, which gets the same name.
            fs = new FileStream(newlogPath, FileMode.Create);
            sw = new StreamWriter(fs);
            sw.WriteLine("StartupTime：" + DateTime.Now);
            sw.WriteLine("Identifier：" + Application.identifier);
            sw.WriteLine("Version：" + Application.version);
            sw.WriteLine("UnityVersion：" + Application.unityVersion);
            sw.WriteLine("DeviceModel：" + SystemInfo.deviceModel);
            sw.WriteLine("DeviceName：" + SystemInfo.deviceName);
            sw.WriteLine("DeviceType：" + SystemInfo.deviceType);
            sw.WriteLine("OS：" + SystemInfo.operatingSystem);
            sw.WriteLine("DeviceUniqueIdentifier：" + SystemInfo.deviceUniqueIdentifier);
            sw.WriteLine("MemorySize：" + SystemInfo.systemMemorySize);
            sw.WriteLine("GraphicsDeviceName：" + SystemInfo.graphicsDeviceName);
            sw.WriteLine("GraphicsDeviceType：" + SystemInfo.graphicsDeviceType);
            sw.WriteLine("GraphicsDeviceVendor：" + SystemInfo.graphicsDeviceVendor);
            sw.WriteLine("GraphicsDeviceVendorID：" + SystemInfo.graphicsDeviceVendorID);
            sw.WriteLine("GraphicsDeviceVersion：" + SystemInfo.graphicsDeviceVersion);
            sw.WriteLine("GraphicsMemorySize：" + SystemInfo.graphicsMemorySize);
            sw.WriteLine("GraphicsMultiThreaded：" + SystemInfo.graphicsMultiThreaded);
            sw.WriteLine("SupportedRenderTargetCount：" + SystemInfo.supportedRenderTargetCount);
            sw.WriteLine("MaxTextureSize：" + SystemInfo.maxTextureSize);
            sw.WriteLine("ProcessorType：" + SystemInfo.processorType);
            sw.WriteLine("ProcessorCount：" + SystemInfo.processorCount);
            sw.WriteLine("ProcessorFrequency：" + SystemInfo.processorFrequency);
            sw.WriteLine("");
            sw.WriteLine("-----------------------------------------------------------------------------------------");
            sw?.Close();
            fs?.Close();
        }

        private void DeleteOldLog(string path)
        {
            DirectoryInfo root = new DirectoryInfo(path);
            foreach (FileSystemInfo f in root.GetFileSystemInfos())
            {
                var filetime = f.CreationTime;
                TimeSpan t = DateTime.Now - filetime;
                // A file created 8 days ago gives 8 and is deleted; the log just written is about
                // zero days old and stays.
                if (t.TotalDays >= 7)
                {
                    File.Delete(f.FullName);
                }
            }
        }

        protected override void Init()
        {
            // Fourteen digits from year to second, so log names sort in start order.
            initTime = DateTime.Now.ToString("yyyyMMddHHmmss");
            var logPath = Path.Combine(Application.persistentDataPath, "log");
            if (!Directory.Exists(logPath))
            {
                Directory.CreateDirectory(logPath);
            }
            newlogPath = Path.Combine(logPath, $"log_{initTime}.txt");
            WriteInitInfo();
            DeleteOldLog(logPath);
            // Subscribed last, so the header is written before any callback entry.
            Application.logMessageReceived += LogCallback;
        }

        private void LogCallback(string condition, string stackTrace, LogType type)
        {
            string log = "";
            switch (type)
            {
                case LogType.Assert:
                // Asserts share the L prefix with plain logs.
                case LogType.Log:
                    log = $"L:{condition}";
                    break;
                case LogType.Warning:
                    log = $"W:{condition}";
                    break;
                case LogType.Exception:
                case LogType.Error:
                    if (string.IsNullOrEmpty(stackTrace)) {
                        // Falls back to the stack at this callback, which holds the logging frames
                        // rather than only the error's origin.
                        stackTrace = Environment.StackTrace;
                    }
                    log = $"E:{condition}\n{stackTrace}";
                break;
            }
            WriteLogToLocal(log, type);
        }

        protected override void Destroy()
        {
            sw?.Close();
            fs?.Close();
            // Stops callbacks once the singleton is destroyed; the closes above only matter if a
            // write left a stream open.
            Application.logMessageReceived -= LogCallback;
        }
    }
}
