// log4net reads its set-up from App.config when the first logger of this assembly is made.
[assembly: log4net.Config.XmlConfigurator(Watch = true)]
