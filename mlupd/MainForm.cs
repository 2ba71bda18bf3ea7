/*
 * Downloads one file from the given bucket into the temp folder on a worker thread, shows its
 * percent progress, and launches the file once progress reaches 100. The constructor stores the
 * bucket and file name, and the Load handler reads them later. Each progress callback is passed to
 * the UI thread through Invoke before it touches the controls. If the download throws, an error
 * box is shown and the process exits. The user cannot close the window.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace mlupd
{
    public partial class MainForm : Form
    {
        string _bucketName = string.Empty;
        string _file = string.Empty;
        public MainForm(string bucketName, string file, string lan)
        {
            InitializeComponent();
            _bucketName = bucketName;
            _file = file;
            // Only the exact string zh-CN selects the Chinese title; any other value falls back to
            // English.
            if(lan == "zh-CN")
            {
                Text = "软件升级";
            }
            else
            {
                Text = "Updating";
            }
            
        }
        

        private async void MainForm_Load(object sender, EventArgs e)
        {
            PBFile.Value = 0;
            PBFile.Minimum = 0;
            PBFile.Maximum = 100;

            try
            {
                await Task.Run(() =>
                 {
                     // GetTempPath ends with a directory separator, so the file name is appended
                     // directly.
                     var saveFile = System.IO.Path.GetTempPath() + _file;
                     osshelper.OSSHelper.DownloadFile(_bucketName, _file, saveFile, (readBytes, totalBytes) =>
                     {
                         Invoke(new Action(() =>
                         {
                             // Integer percent, e.g. 512 of 2048 bytes read gives 25.
                             PBFile.Value = (int)(readBytes * 100 / totalBytes);
                             LBProgress.Text = string.Format("{0}%", PBFile.Value);
                             // Install starts once the computed percent reaches 100, that is, when
                             // the bytes read reach the total.
                             if (PBFile.Value == 100)
                             {
                                 RunInstall(saveFile);
                             }
                         }));
                     });


                 });
            }
            catch (Exception)
            {
                // An exception from the awaited download task ends the process after the message
                // box.
                MessageBox.Show("下载失败，请重试！");
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// After a 300 ms pause on a background task, starts the downloaded file and terminates
        /// this process; the finally block exits even if starting the file throws.
        /// </summary>
        void RunInstall(string fileName)
        {
            Task.Run(async () =>
            {
                await Task.Delay(300);

                try
                {
                    Process.Start(fileName);
                    Process.GetCurrentProcess().Kill();
                    Application.Exit();
                    Environment.Exit(0);


                }
                catch (Exception)
                {

                }
                finally
                {
                    Environment.Exit(0);
                }
            });
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Cancelling the close keeps the download and install running, and the window only
            // minimizes.
            e.Cancel = true;
            WindowState = FormWindowState.Minimized;
        }
    }
}
