using System;
using System.IO;
using System.Windows.Forms;

namespace PrinoVan
{
    /// <summary>
    /// Sends log text either to a file or to a buffer copied to the clipboard. When both are
    /// active, the file wins and the buffer is left unchanged.
    /// </summary>
    class LogSaver : IDisposable
    {
        StreamWriter streamWriter = null;
        bool bClipBoardMode = false;
        string clipboardLine = "";

        /// <summary>
        /// Dispose the object
        /// </summary>
        public void Dispose()
        {
            // Only the file is released here. A clipboard session still open is dropped without
            // being copied.
            CloseFile();
        }

        /// <summary>
        /// Open a file for saving, fails if a file is already opened
        /// </summary>
        /// <returns>True, if opens a file successfully. False, it fails.</returns>
        public bool OpenFile(string fileName, bool bAppend)
        {
            bool retVal = false;

            // If a file has been opened
            if (streamWriter != null)
            {
                MessageBoxEx.Show("A file is already opened for saving!", "Error",
                            true, System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Error);
                return retVal;
            }

            // Each failure is shown to the user and reported as false, and the writer stays null.
            try
            {
                // When bAppend is false, an existing file is overwritten.
                streamWriter = new StreamWriter(fileName, bAppend);
                retVal = true;
            }
            catch (UnauthorizedAccessException)
            {
                MessageBoxEx.Show("Error opening file. Access to the file is denied!", "Error",
                            true, System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (ArgumentException)
            {
                MessageBoxEx.Show("The specified file path is invalid!", "Error",
                            true, System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (DirectoryNotFoundException)
            {
                MessageBoxEx.Show("The specified file path is invalid!", "Error",
                            true, System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (IOException)
            {
                MessageBoxEx.Show("The syntax of specified file path contains invalid characters or is too long!", "Error",
                            true, System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (System.Security.SecurityException ex)
            {
                MessageBoxEx.Show("A security exception occurred while opening the file: \n" + ex.ToString(), "Error",
                            true, System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return retVal;
        }

        /// <summary>
        /// Close a file if it is opened already
        /// </summary>
        public void CloseFile()
        {
            if (streamWriter != null)
            {
                streamWriter.Close();
                streamWriter.Dispose();
                // Clearing the field lets OpenFile succeed again and makes the Add methods fall
                // through to clipboard mode.
                streamWriter = null;
            }
            
        }

        /// <summary>
        /// Open the clipboard mode
        /// </summary>
        public void OpenClipBoard()
        {
            bClipBoardMode = true;
            // Each session starts with an empty buffer, so text from an earlier session is not
            // copied again.
            clipboardLine = "";
        }

        /// <summary>
        /// Close the clipboard mode and save the log to the clipboard
        /// </summary>
        public void CloseClipBoard()
        {
            bClipBoardMode = false;
            // The clipboard calls need an STA thread, as on the Windows Forms UI thread.
            // SetText refuses empty text, so a session without lines only clears the clipboard.
            System.Windows.Forms.Clipboard.Clear();
            if (clipboardLine.Length > 0)
            {
                System.Windows.Forms.Clipboard.SetText(clipboardLine, TextDataFormat.UnicodeText);
            }
            
        }

        /// <summary>
        /// Add a log entry to the file with the time info
        /// </summary>
        /// <param name="line">Log line</param>
        /// <returns>Always false</returns>
        public bool AddLine(DateTime time, string line)
        {
            bool retVal = false;
            string logLine="";
            
            logLine = new MyDateTime(time).ToString();
            // The stamp is padded to 40 characters so the message text starts in the same column,
            // unless the stamp is longer.
            logLine = logLine.PadRight(40);
            logLine += line;
            
            // While a file is open, the line goes only to the file, even if clipboard mode is on.
            if (streamWriter != null)
            {
                streamWriter.WriteLine(logLine);
                return retVal;
            }

            // With neither target active, the line is silently discarded.
            if (bClipBoardMode)
            {
                // The clipboard text carries explicit CRLF endings to match what WriteLine
                // produces on Windows.
                logLine += "\r\n";
                clipboardLine += logLine;
            }

            return retVal;
        }

        /// <summary>
        /// Add a log entry to the file without the time info
        /// </summary>
        /// <param name="line">Log line</param>
        /// <returns>Always false</returns>
        public bool AddLine(string line)
        {
            bool retVal = false;

            if (streamWriter != null)
            {
                streamWriter.WriteLine(line);
                return retVal;
            }

            if (bClipBoardMode)
            {
                line += "\r\n";
                clipboardLine += line;
            }
            return retVal;
        }
        /// <summary>
        /// Add a log entry that marks the end of a sub section.
        /// </summary>
        public void AddSubSectionEnd()
        {
            // Same output as the clipboard branch: a blank line, a separator and a blank line.
            if (streamWriter != null)
            {
                streamWriter.WriteLine();
                streamWriter.WriteLine("==================================================");
                streamWriter.WriteLine();
                return;
            }

            if (bClipBoardMode)
            {
                clipboardLine += "\r\n";
                clipboardLine += "==================================================\r\n";
                clipboardLine += "\r\n";
            }

        }

        /// <summary>
        /// Add a log entry that indicates the start of a new log file.
        /// </summary>
        public void AddMainSectionHeader()
        {

            // The header is built twice, once for each target. Keep the two branches in step when
            // the text changes.
            if (streamWriter != null)
            {
                streamWriter.WriteLine();
                streamWriter.WriteLine("====================================================================================================");
                string logLine = string.Format("          {0}", new MyDateTime(DateTime.Now).ToString());
                streamWriter.WriteLine(logLine);
                // The version shown comes from the assembly that holds this class.
                logLine = string.Format("          RENDARIO RAPID Connection wizard {0}", GetType().Assembly.GetName().Version.ToString());
                streamWriter.WriteLine(logLine);
                logLine = "          Status log and OpenVPN log messages.";
                streamWriter.WriteLine(logLine);
                streamWriter.WriteLine("====================================================================================================");
                streamWriter.WriteLine();
                return;
            }
            if (bClipBoardMode)
            {
                clipboardLine += "\r\n";
                clipboardLine += "====================================================================================================\r\n";
                string logLine = string.Format("          {0}\r\n", new MyDateTime(DateTime.Now).ToString());
                clipboardLine += logLine;
                logLine = string.Format("          RENDARIO RAPID Connection wizard {0}\r\n", GetType().Assembly.GetName().Version.ToString());
                clipboardLine += logLine;
                logLine = "          Status log and OpenVPN log messages.\r\n";
                clipboardLine += logLine;
                clipboardLine += "====================================================================================================\r\n";
                clipboardLine += "\r\n";
            }
        }
    }
}
