/*
 * Checks by DNS lookup whether the server chosen in the settings can be resolved, and reports each
 * step as an Information message through the message event. Execute raises the started event, runs
 * the lookups synchronously, then raises the finished event, so listeners must subscribe before
 * calling it. The lookup outcome is recorded only in the messages and in the URLValid and
 * InternURLValid flags written onto the matching server object. The result passed with the
 * finished event does not depend on it.
 */
using System;
using System.Data;
using System.Net.Http;
using System.Security.Policy;
using System.Runtime.CompilerServices;
using System.ServiceProcess;
using System.Timers;
using System.Windows.Forms;
using Application = System.Windows.Forms.Application;
using Button = System.Windows.Forms.Button;
using TextBox = System.Windows.Forms.TextBox;
namespace PrinoVan
{
    internal class VerifyServerUrlCommand : IRpdCommandCSharp
    {
        private ManagedEnums.RpdCommandResult m_CommandResult;
        /// <summary>
        /// Every event this command raises carries this type value.
        /// </summary>
        private const ManagedEnums.RpdCommandType CommandType = ManagedEnums.RpdCommandType.VerifyServiceRegistration;
        private readonly Settings m_Settings;
        private NetworkSettings m_NetworkSettings;

        public VerifyServerUrlCommand(Settings s)
        {
            m_Settings = s;
            m_NetworkSettings = new NetworkSettings();
        }

        #region Events


        /// <summary>
        /// Private backing event; the public accessors below only forward subscriptions to it.
        /// </summary>
        private event Action<ManagedEnums.RpdCommandType, ManagedEnums.MessageType, string> MessageEv;

        public event Action<ManagedEnums.RpdCommandType, ManagedEnums.MessageType, string> CommandExecutionMessageEv
        {
            add { this.MessageEv += value; }
            remove { this.MessageEv -= value; }
        }

        private event Action<ManagedEnums.RpdCommandType, ManagedEnums.RpdCommandResult> FinishedEv;

        public event Action<ManagedEnums.RpdCommandType, ManagedEnums.RpdCommandResult> CommandExecutedEv
        {
            add
            {
                FinishedEv += value;
            }
            remove
            {
                FinishedEv -= value;
            }
        }

        private event Action<ManagedEnums.RpdCommandType> StartedEv;

        public event Action<ManagedEnums.RpdCommandType> CommandStartedEv
        {
            add
            {
                StartedEv += value;
            }
            remove
            {
                StartedEv -= value;
            }
        }

        /// <summary>
        /// Both accessors are empty, so subscriptions are discarded and this command never raises
        /// this event.
        /// </summary>
        public event Action<ManagedEnums.RpdCommandType, int> CommandNewProcessToTrackEv
        {
            add { }
            remove { }
        }

        /// <summary>
        /// Same as above: handlers added here are dropped and never called.
        /// </summary>
        public event Action<ManagedEnums.RpdCommandType, NetworkSettings> NetworkSettingAvailableEv
        {
            add { }
            remove { }
        }


        #endregion Events

        public void Execute()
        {
            FireCommandExecutionStarted();
            // Nothing after this assignment changes the result, so the finished event reports
            // Success even when no URL resolves.
            m_CommandResult = ManagedEnums.RpdCommandResult.Success;
            TestResolveRapidServers();
            FireCommandExecuted();
        }

        public ManagedEnums.RpdCommandType Type { get { return CommandType; } }

        public void FireCommandExecutionStarted()
        {
            StartedEv?.Invoke(CommandType);
        }

        public void FireCommandExecuted()
        {
            FinishedEv?.Invoke(CommandType, this.m_CommandResult);
        }

        public void FireCommandExecutionMessage(ManagedEnums.MessageType type, string message)
        {
            MessageEv?.Invoke(CommandType, type, message);
        }

        #region private methods

        private void TestResolveRapidServers()
        {
            bool boResolved = false;
            // The introductory message appears only when at least one server is configured; with
            // an empty list only the failure message below is sent.
            if (m_Settings.RAPIDServerSettings.RapidServers.Count > 0)
            {
                FireCommandExecutionMessage(ManagedEnums.MessageType.Information, "Resolving the URLs of the selected RAPID server...");
            }
            foreach (RPDWizard.Server rs in m_Settings.RAPIDServerSettings.RapidServers)
            {
                // string.Equals is an ordinal, case-sensitive comparison. Because of the break,
                // only the first server whose URL matches is tested.
                if (rs.URL.Equals(m_Settings.RAPIDServerSettings.SelectedServerURL))
                {
                    boResolved = TestResolveServer(rs);
                    break;
                }
            }
            // Reached when the list is empty, when no server matches the selected URL, or when the
            // matched server has neither URL resolved.
            if (!boResolved)
            {
                FireCommandExecutionMessage(ManagedEnums.MessageType.Information, "Unable to resolve the server URLs of the selected server");
            }
        }

        /// <summary>
        /// Resolves the external and internal URLs in turn, stores each outcome in the server's
        /// flags, and returns true if at least one of them resolved.
        /// </summary>
        private bool TestResolveServer(RPDWizard.Server server)
        {
            bool boSomethingResolved = false;
            bool boValid = true;
            bool boHasSomethingToResolve = false;

            //resolve external url
            if (server.URL.Length > 0)
            {
                // Marks that some output was printed, so the closing separator line is written at
                // the end.
                boHasSomethingToResolve = true;
                FireCommandExecutionMessage(ManagedEnums.MessageType.Information, "-----------------------------------");
                string sMsg = "Resolving extern URL " + server.URL + ":";
                FireCommandExecutionMessage(ManagedEnums.MessageType.Information, sMsg);

                try
                {
                    // GetHostEntry throws SocketException when the name cannot be resolved. That
                    // case is reported; the bare catch below swallows any other exception without
                    // a message.
                    System.Net.IPHostEntry host = System.Net.Dns.GetHostEntry(server.URL);
                    if (host.AddressList.Length == 1)
                    {
                        System.Net.IPAddress ipaddr = host.AddressList[0];
                        // The resolved address text is lower-cased and compared exactly with the
                        // configured IPAddress, so the configured value must use the same textual
                        // form, for example lower-case hex for IPv6. A mismatch only produces a
                        // warning; the URL still counts as valid.
                        if (ipaddr.ToString().ToLower().Equals(server.IPAddress))
                        {
                            sMsg = String.Format("This servers extern URL has IP address {0}. It matches the configured IP address", ipaddr);
                            FireCommandExecutionMessage(ManagedEnums.MessageType.Information, sMsg);
                        }
                        else
                        {
                            sMsg = String.Format("The servers extern URL has IP address {0}. WARNING, It does not match the configured IP address", ipaddr);
                            FireCommandExecutionMessage(ManagedEnums.MessageType.Information, sMsg);
                        }
                    }
                    else if (host.AddressList.Length > 1)
                    {
                        // With several addresses, each is listed but none is compared with the
                        // configured address, and the URL still counts as valid.
                        FireCommandExecutionMessage(ManagedEnums.MessageType.Information, "This servers extern URL has IP addresses:");
                        foreach (System.Net.IPAddress ipaddr in host.AddressList)
                        {
                            FireCommandExecutionMessage(ManagedEnums.MessageType.Information, ipaddr.ToString());
                        }
                    }
                    else
                    {
                        // An empty address list without an exception is treated as not resolved.
                        boValid = false;
                        FireCommandExecutionMessage(ManagedEnums.MessageType.Information, "This servers extern URL can not be resolved");
                    }
                }
                catch (System.Net.Sockets.SocketException)
                {
                    boValid = false;
                    FireCommandExecutionMessage(ManagedEnums.MessageType.Information, "This servers extern URL can not be resolved");
                }
                catch
                {
                    // Any other failure marks the URL invalid silently, without a message.
                    boValid = false;
                }
            }
            else
            {
                // An empty external URL is marked invalid and produces no messages.
                boValid = false;
            }
            // The flag is overwritten on every run, so a previous success is cleared if this
            // lookup fails.
            server.URLValid = boValid;
            boSomethingResolved |= boValid;

            //resolve internal url
            boValid = true;
            // boValid was reset to true just before this block, so the internal result does not
            // depend on the external one.
            if (server.InternURL.Length > 0)
            {
                boHasSomethingToResolve = true;
                FireCommandExecutionMessage(ManagedEnums.MessageType.Information, "-----------------------------------");
                string sMsg = "Resolving intern URL " + server.InternURL + ":";
                FireCommandExecutionMessage(ManagedEnums.MessageType.Information, sMsg);

                try
                {
                    System.Net.IPHostEntry host = System.Net.Dns.GetHostEntry(server.InternURL);
                    if (host.AddressList.Length == 1)
                    {
                        System.Net.IPAddress ipaddr = host.AddressList[0];
                        // Unlike the external URL, the internal address is only reported and never
                        // compared with a configured address.
                        sMsg = String.Format("This servers intern URL has IP address {0}", ipaddr);
                        FireCommandExecutionMessage(ManagedEnums.MessageType.Information, sMsg);
                    }
                    else if (host.AddressList.Length > 1)
                    {
                        FireCommandExecutionMessage(ManagedEnums.MessageType.Information, "This servers intern URL has IP addresses:");
                        foreach (System.Net.IPAddress ipaddr in host.AddressList)
                        {
                            FireCommandExecutionMessage(ManagedEnums.MessageType.Information, ipaddr.ToString());
                        }
                    }
                    else
                    {
                        boValid = false;
                        FireCommandExecutionMessage(ManagedEnums.MessageType.Information, "This servers intern URL can not be resolved");
                    }
                }
                catch (System.Net.Sockets.SocketException)
                {
                    boValid = false;
                    FireCommandExecutionMessage(ManagedEnums.MessageType.Information, "This servers intern URL can not be resolved");
                }
                catch
                {
                    boValid = false;
                }
            }
            else
            {
                boValid = false;
            }
            // The closing separator is printed only if at least one URL section was printed.
            if (boHasSomethingToResolve)
            {
                FireCommandExecutionMessage(ManagedEnums.MessageType.Information, "-----------------------------------");
            }
            server.InternURLValid = boValid;
            boSomethingResolved |= boValid;

            // Example: the external lookup throws SocketException and the internal one returns one
            // address. URLValid becomes false, InternURLValid becomes true, and the method returns
            // true, so the caller sends no failure message.
            return boSomethingResolved;
        }

        #endregion
    }
}
