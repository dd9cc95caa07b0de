/*
 * Builds a Simple MAPI message from the collected recipients and attachment paths and passes it to
 * MAPISendMail on a worker thread. Before the call, each list is copied into an unmanaged array of
 * the sequential structs. After the call, those arrays are freed. If MAPI returns a code above
 * user abort, an error box is shown. The lists are never cleared, so a second send carries the
 * same recipients and attachments again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace PrinoVan
{
    /// <summary>
    /// Opens the user's mail client with a prepared message through Simple MAPI (MAPISendMail with
    /// the dialog flag), so the user can check the mail before sending it.
    /// </summary>
    public class MailSender
    {
        /// <summary>
        /// Simple MAPI values. Logon UI lets MAPI ask for a profile, and dialog opens the compose
        /// window. MAPI_TO is the To recipient class. MAPI_USER_ABORT is the code returned when the
        /// user cancels.
        /// </summary>
        private const int MAPI_LOGON_UI = 0x1;
        private const int MAPI_DIALOG = 0x8;
        private const int MAPI_TO = 1;
        private const int MAPI_USER_ABORT = 1;

        private readonly List<string> recipients = new List<string>();
        private readonly List<string> attachments = new List<string>();

        /// <summary>
        /// Fields must keep the order and types of the native Simple MAPI struct, because
        /// sequential layout places them in declaration order. Strings travel as ANSI character
        /// pointers.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiMessage
        {
            public int reserved;
            public string subject;
            public string noteText;
            public string messageType;
            public string dateReceived;
            public string conversationID;
            public int flags;
            public IntPtr originator;
            public int recipCount;
            public IntPtr recips;
            public int fileCount;
            public IntPtr files;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiRecipDesc
        {
            public int reserved;
            public int recipClass;
            public string name;
            public string address;
            public int entryIdSize;
            public IntPtr entryId;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiFileDesc
        {
            public int reserved;
            public int flags;
            /// <summary>
            /// In Simple MAPI, a position of -1 means the attachment is not placed at a point
            /// inside the body text.
            /// </summary>
            public int position = -1;
            public string path;
            public string name;
            public IntPtr type;
        }

        /// <summary>
        /// The MapiMessage class is passed by value, which marshals it as a pointer to the struct,
        /// as the native call expects.
        /// </summary>
        [DllImport("MAPI32.DLL")]
        private static extern int MAPISendMail(IntPtr session, IntPtr uiParam, MapiMessage message, int flags, int reserved);

        public void AddRecipientTo(string address)
        {
            recipients.Add(address);
        }

        public void AddAttachment(string fileName)
        {
            attachments.Add(fileName);
        }

        /// <summary>
        /// Hands the message to the mail client on its own thread, so the wizard stays responsive
        /// while the mail window is open.
        /// </summary>
        public void SendMailPopup(string subject, string body)
        {
            Thread thread = new Thread(() => SendMail(subject, body)) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        private void SendMail(string subject, string body)
        {
            MapiMessage message = new MapiMessage { subject = subject, noteText = body };
            // Each recipient gets the SMTP: address type prefix, so MAPI is handed a typed address
            // along with the display name.
            message.recips = ToArray(recipients, address => new MapiRecipDesc { recipClass = MAPI_TO, name = address, address = "SMTP:" + address });
            message.recipCount = recipients.Count;
            message.files = ToArray(attachments, file => new MapiFileDesc { path = file, name = Path.GetFileName(file) });
            message.fileCount = attachments.Count;

            // There is no session and no parent window. The flags let MAPI log on with its own UI
            // and show the compose dialog.
            int error = MAPISendMail(IntPtr.Zero, IntPtr.Zero, message, MAPI_LOGON_UI | MAPI_DIALOG, 0);

            Free<MapiRecipDesc>(message.recips, recipients.Count);
            Free<MapiFileDesc>(message.files, attachments.Count);
            // Zero means success and 1 means the user closed the dialog, so only higher codes
            // count as failures.
            if (error > MAPI_USER_ABORT)
            {
                MessageBoxEx.Show("The mail could not be prepared (MAPI error " + error + ").", "Request support",
                    true, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private static IntPtr ToArray<T>(List<string> items, Func<string, T> create)
        {
            int size = Marshal.SizeOf(typeof(T));
            // At least one element is allocated even for an empty list, so FreeHGlobal always gets
            // a real block. The count fields still tell MAPI that there are none.
            IntPtr array = Marshal.AllocHGlobal(size * Math.Max(items.Count, 1));
            for (int i = 0; i < items.Count; i++)
            {
                // fDeleteOld is false because the new memory holds no structure yet. The ANSI
                // strings written here are released by DestroyStructure in Free.
                Marshal.StructureToPtr(create(items[i]), array + i * size, false);
            }
            return array;
        }

        private static void Free<T>(IntPtr array, int count)
        {
            int size = Marshal.SizeOf(typeof(T));
            for (int i = 0; i < count; i++)
            {
                Marshal.DestroyStructure(array + i * size, typeof(T));
            }
            Marshal.FreeHGlobal(array);
        }
    }
}
