// log4net reads the StatusLogger and OpenVpnLogger set-up from RAPIDWiz.exe.config.
[assembly: log4net.Config.XmlConfigurator]
