/*
 * Writes timestamped lines to per-day log files under the working directory and prunes old log
 * folders. logInfo echoes each line to the console and appends it to yyyyMMdd.log. logError
 * appends to yyyyMMdd_error.log in the same folder. Both take one static write lock and swallow
 * any exception. DeleteFile removes subfolders of a directory whose creation time is more than a
 * given number of days ago.
 */
using System;
using System.Threading;

namespace ML9Driver
{
    public class LogHelper
    {


        /// <summary>
        /// Both paths are computed once, when the type initializes, from the current directory and
        /// that moment's MM_dd date. A process running past midnight keeps writing into the start
        /// day's folder, while the file name inside it follows the current date.
        /// </summary>
        public static string operationFilePath = string.Format("{0}\\Log\\operation\\{1}", Environment.CurrentDirectory, DateTime.Now.ToString("MM_dd")); // 日志
        public static string monitoringFilePath = string.Format("{0}\\Log\\monitoring\\{1}", Environment.CurrentDirectory, DateTime.Now.ToString("MM_dd"));// 监控

       

        /// <summary>
        /// logInfo and logError share this one lock, so their file appends from different threads
        /// run one at a time.
        /// </summary>
        private static ReaderWriterLockSlim LogWriteLock = new ReaderWriterLockSlim();

        // 程序的每一步操作记录
        public static void logInfo(string content)
        {

            try
            {
                // The console echo happens before the lock is taken, so under concurrency the
                // console order can differ from the file order.
                Console.WriteLine(DateTime.Now.ToString("HH:mm:ss ffff")+
                    " "+content);
                LogWriteLock.EnterWriteLock();
                var filePath = System.IO.Path.Combine(operationFilePath, string.Format("{0}.log", DateTime.Now.ToString("yyyyMMdd")));

                // On the first write of a day this creates the folder and an empty file;
                // CreateDirectory does nothing if the folder already exists.
                if (!System.IO.File.Exists(filePath))
                {
                    System.IO.Directory.CreateDirectory(operationFilePath);
                    System.IO.StreamWriter sw = System.IO.File.CreateText(filePath);
                    sw.Close();
                }

                System.IO.File.AppendAllText(filePath, string.Format("{0}  {1}\r\n", DateTime.Now.ToString("HH:mm:ss fff"), content));

            }
            catch (Exception)
            {
            }
            finally
            {
                LogWriteLock.ExitWriteLock();
            }
        }

        // 错误记录
        public static void logError(string content)
        {
            try
            {
               
                LogWriteLock.EnterWriteLock();
                var filePath = System.IO.Path.Combine(operationFilePath, string.Format("{0}_error.log", DateTime.Now.ToString("yyyyMMdd")));

                if (!System.IO.File.Exists(filePath))
                {
                    System.IO.Directory.CreateDirectory(operationFilePath);
                    System.IO.StreamWriter sw = System.IO.File.CreateText(filePath);
                    sw.Close();
                }

                System.IO.File.AppendAllText(filePath, string.Format("{0}  {1}\r\n", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss fff"), content));
            }
            catch (Exception)
            {
            }
            finally
            {
                LogWriteLock.ExitWriteLock();
            }
        }

        public static void DeleteFile(string fileDirect,int saveDay)
        {
            try
            {
                var tNow = DateTime.Now;
                System.IO.DirectoryInfo df = new System.IO.DirectoryInfo(fileDirect);//文件夹路径
                if (df.Exists)
                {
                    System.IO.DirectoryInfo[] files = df.GetDirectories();

                    // The equality check passes only when Directory is the sole attribute set on
                    // fileDirect; any extra flag means no folders are examined.
                    System.IO.FileAttributes attr = System.IO.File.GetAttributes(fileDirect);
                    //判断是文件夹还是文件
                    if (attr == System.IO.FileAttributes.Directory)
                    {
                        foreach (System.IO.DirectoryInfo fils in files)
                        {
                            // Age is counted from folder creation time in whole days. With saveDay
                            // 7, a folder 7 days 20 hours old has Days = 7 and is kept, while one
                            // 8 days old is deleted with its contents.
                            var timeSpan = tNow - fils.CreationTime;   //时间相减得出时间段 
                            var numDay = timeSpan.Days;                //得出时间段中的天数
                            if (numDay > saveDay)            //假如天数大于设置时间 则删除该文件夹
                            {
                                System.IO.Directory.Delete(fils.FullName, true);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            { }
        }
    }
}
