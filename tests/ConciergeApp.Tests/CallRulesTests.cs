using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using ConciergeApp.States;
using ConciergeApp.Utility;
using vc_cli;
using Xunit;
using Presence = vc_cli.Session.PresenceStateType;

namespace ConciergeApp.Tests
{
    /// <summary>
    /// Mono has no PresentationFramework, so a class naming its types in a signature (IAppContext's
    /// popups) does not load. This hands Mono an empty assembly of that name holding the types the
    /// signatures name; nothing of WPF runs.
    /// </summary>
    internal static class WpfStandIn
    {
        private static Assembly assembly;

        internal static void install()
        {
            // Test classes can build fixtures side by side, so install is serialised. The null
            // check inside the lock means a second call adds no second assembly and no second
            // resolve handler.
            lock (typeof(WpfStandIn))
            {
                if (assembly != null) return;
                // Run access keeps the assembly in memory only, so nothing is written to disk. The
                // name must start with "PresentationFramework," for the handler below to hand it
                // out.
                var builder = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("PresentationFramework, Version=4.0.0.0"), AssemblyBuilderAccess.Run);
                var module = builder.DefineDynamicModule("PresentationFramework");
                module.DefineType("System.Windows.Window", TypeAttributes.Public).CreateType();
                // The enum literals carry WPF's own values, so an int cast on either side reads
                // the same member.
                var result = module.DefineEnum("System.Windows.MessageBoxResult", TypeAttributes.Public, typeof(int));
                result.DefineLiteral("OK", 1);
                result.CreateType();
                var state = module.DefineEnum("System.Windows.WindowState", TypeAttributes.Public, typeof(int));
                state.DefineLiteral("Normal", 0);
                state.DefineLiteral("Minimized", 1);
                state.DefineLiteral("Maximized", 2);
                state.CreateType();
                // This is set only after every type is created. If a CreateType throws, assembly
                // stays null and a later install starts over.
                assembly = builder;
                // The comma keeps assemblies whose names merely begin with "PresentationFramework"
                // from being answered, and the version asked for is ignored. Returning null leaves
                // every other name to the normal load failure.
                AppDomain.CurrentDomain.AssemblyResolve += (s, e) => e.Name.StartsWith("PresentationFramework,") ? assembly : null;
            }
        }
    }

    /// <summary>
    /// A signed-in app context on the SDK stand-in: self "Alice" (skill A1) with the guest "Bob"
    /// and the colleague "Carol" as contacts.
    /// </summary>
    public class CallsFixture : IDisposable
    {
        public const string SELF = "calls-c1", GUEST = "calls-g1", COLLEAGUE = "calls-c2";
        /// <summary>
        /// Each fixture gets its own folder, so runs never share recordings or history.
        /// </summary>
        public readonly string dir = Path.Combine(Path.GetTempPath(), "calls-" + Guid.NewGuid().ToString("N"));
        public vc.RemoteParty guest;
        public IAppContext context;

        public CallsFixture()
        {
            WpfStandIn.install();
            Directory.CreateDirectory(dir);
            // The variable naming the user app folder, where recordings start.
            Properties.Settings.Default.LocalUserAppDataPathWithoutVersion = "CALLS_TEST_APPDATA";
            // The setting holds only the variable's name, and the variable holds the folder.
            // Recording temp files therefore land under dir, which the recording test checks is
            // left empty of them.
            Environment.SetEnvironmentVariable("CALLS_TEST_APPDATA", dir);
            setUp();
        }

        public void Dispose()
        {
            // The delete is recursive, so recordings and the history file go with the folder.
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Because setUp is not inlined, the types it names are loaded only when it is first
        /// compiled. That happens after install has run in the constructor.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void setUp()
        {
            var self = new vc.RemoteParty(SELF, "Alice");
            guest = new vc.RemoteParty(GUEST, "Bob");
            var colleague = new vc.RemoteParty(COLLEAGUE, "Carol");
            foreach (var other in new[] { guest, colleague })
            {
                self.addContact(other == guest ? GUEST : COLLEAGUE, "");
                other.addContact(SELF, "Alice");
            }
            var appContext = new AppContext();
            appContext.InitSession();
            // The session is logged in before the ContactManager is built on it.
            appContext.Session.login(new AuthToken(SELF));
            appContext.ContactID = SELF;
            // "A1" is the only skill self holds. Every other skill name in the tests is one it
            // lacks.
            appContext.ContactManager = new ContactManager(appContext.Session, SELF, new List<RES.Models.Contact>
            {
                new RES.Models.Contact { udc_id = GUEST, name = "Bob", role = "guest" },
                new RES.Models.Contact { udc_id = COLLEAGUE, name = "Carol", role = "concierge" },
            }, new List<string> { "A1" });
            context = appContext;
        }
    }

    /// <summary>
    /// The rules that calls and the conference rest on: each request's presence rule, skill and
    /// timeout, the recording's file name and free-space check and the service history.
    /// </summary>
    public class CallRulesTests : IClassFixture<CallsFixture>, IDisposable
    {
        private readonly CallsFixture f;
        private readonly Properties.Settings settings = Properties.Settings.Default;
        private readonly string saveFolder, history;
        private readonly int threshold, warning;

        public CallRulesTests(CallsFixture fixture)
        {
            f = fixture;
            saveFolder = settings.RecordSaveFolderPath;
            threshold = settings.RecordFreeSpaceThreshouldMB;
            warning = settings.RecordFreeSpaceWarningMB;
            history = ServiceResult.HISTORY_FILE;
        }

        /// <summary>
        /// Properties.Settings.Default and HISTORY_FILE are process-wide, so each test puts them
        /// back for the next one.
        /// </summary>
        public void Dispose()
        {
            settings.RecordSaveFolderPath = saveFolder;
            settings.RecordFreeSpaceThreshouldMB = threshold;
            settings.RecordFreeSpaceWarningMB = warning;
            ServiceResult.HISTORY_FILE = history;
        }

        /// <summary>
        /// The request time defaults to now, so IsTimeout counts from the moment of this call.
        /// </summary>
        private DirectMessageRequest request(string skill, string requestType, DateTime? at = null)
        {
            return new DirectMessageRequest(CallsFixture.GUEST, skill, f.context, at ?? DateTime.Now, requestType);
        }

        [Fact]
        public void EachRequestIsPossibleOnlyWhileTheCallerHasItsPresence()
        {
            // ACTIVE is what a party standing by as acceptable sends (StandbyState): each request
            // from such a party must go through.
            var expected = new List<Tuple<ServiceRequest, Presence[]>>
            {
                Tuple.Create<ServiceRequest, Presence[]>(request("A1", "skill"), new[] { Presence.ACTIVE }),
                Tuple.Create<ServiceRequest, Presence[]>(request("", "appoint"), new[] { Presence.ACTIVE }),
                Tuple.Create<ServiceRequest, Presence[]>(request("", "join_invitation"), new[] { Presence.ACTIVE }),
                Tuple.Create<ServiceRequest, Presence[]>(request("A1", "unknown"), new Presence[0]),
                Tuple.Create<ServiceRequest, Presence[]>(new CallBackRequest(CallsFixture.GUEST, "A1", f.context, DateTime.Now), new[] { Presence.ACTIVE }),
                Tuple.Create<ServiceRequest, Presence[]>(new JoinRequest(CallsFixture.COLLEAGUE, "A1", f.context, DateTime.Now), new[] { Presence.ACTIVE }),
            };
            // Every presence value is checked, not only the listed ones. A value missing from a
            // list must make the request impossible, and the "unknown" type is possible under
            // none.
            foreach (var t in expected)
                foreach (Presence p in Enum.GetValues(typeof(Presence)))
                    Assert.True(t.Item2.Contains(p) == t.Item1.IsRequestPossible(p), t.Item1.GetType().Name + " " + t.Item1.RequestType + " " + p);
        }

        [Fact]
        public void OnlyOwnSkillsAreKnownAndASkillRequestNeedsOne()
        {
            var skill = request("A1", "skill");
            Assert.Equal(("A1", "Bob"), (skill.Skill.Name, skill.UserName));
            // A skill request for a skill not held throws, while an appointment for one yields a
            // null Skill instead.
            Assert.ThrowsAny<Exception>(() => request("Z9", "skill"));
            // StandbyState answers an appointment for a skill not held with a reject.
            Assert.Null(request("Z9", "appoint").Skill);
            Assert.Equal("", request("", "appoint").Skill.Name);
            Assert.Equal(ServiceRequest.DUMMY_SKILL, request(ServiceRequest.DUMMY_SKILL, "appoint").Skill.Name);
            // An appointment from a guest outside the contact list is refused.
            Assert.ThrowsAny<Exception>(() => new DirectMessageRequest("calls-stranger", "", f.context, DateTime.Now, "appoint"));
        }

        [Fact]
        public void RequestTimesOutWhenTheRingingIntervalHasPassedSinceItWasMade()
        {
            int interval = settings.AppRingingTimeoutInterval;
            // The 1000 ms margin absorbs a slow run. With a 30000 ms interval, a request from 29 s
            // ago has not timed out and one from 30.001 s ago has.
            Assert.False(request("A1", "skill", DateTime.Now.AddMilliseconds(1000 - interval)).IsTimeout());
            Assert.True(request("A1", "skill", DateTime.Now.AddMilliseconds(-interval - 1)).IsTimeout());
        }

        [Fact]
        public void RecordingIsSavedUnderBothNamesAndTheStartTimeOnlyWithFreeSpace()
        {
            string folder = Path.Combine(f.dir, "records");
            Directory.CreateDirectory(folder);
            settings.RecordSaveFolderPath = folder;
            f.context.CurrentRequest = request("A1", "skill");
            // The guest rings and self accepts, so the conference is active before the recorder
            // starts. The finally block leaves it so the shared fixture is idle again.
            f.guest.ring(CallsFixture.SELF);
            f.context.Conference.accept();
            try
            {
                var recorder = new ConferenceRecorder(f.context, new DateTime(2024, 1, 2, 15, 30, 0), RecorderFileType.MP4);
                recorder.addListener();

                // An int.MaxValue MB threshold can never be met, and the refusal's message names
                // that threshold with "MB".
                settings.RecordFreeSpaceThreshouldMB = int.MaxValue;
                var shortage = Assert.ThrowsAny<Exception>(() => recorder.startRecordingConference());
                Assert.Contains(int.MaxValue + "MB", shortage.Message);

                // The refused start leaves the recorder able to start once space is there.
                settings.RecordFreeSpaceThreshouldMB = 0;
                recorder.startRecordingConference();
                recorder.stopRecordingConference();
                recorder.removeListener();

                string saved = Path.GetFileName(Assert.Single(Directory.GetFiles(folder)));
                // The file is named from self, the guest, the start time as yyyyMMddHHmm, then 12
                // more digits.
                Assert.Matches(@"^Alice_Bob_202401021530_\d{12}\.mp4$", saved);
                Assert.Empty(Directory.GetFiles(f.dir, "tmp_*"));

                // The next-time check reads the warning setting, not the start threshold.
                settings.RecordFreeSpaceWarningMB = int.MaxValue;
                Assert.False(recorder.isRecordingEnableNextTime(folder));
                settings.RecordFreeSpaceWarningMB = 0;
                Assert.True(recorder.isRecordingEnableNextTime(folder));
            }
            finally
            {
                f.context.Conference.leave();
            }
        }

        [Fact]
        public void ServiceHistoryIsSavedAndLoadedBack()
        {
            ServiceResult.HISTORY_FILE = Path.Combine(f.dir, "ServiceHistory.csv");
            var start = new DateTime(2024, 1, 2, 15, 30, 5);
            var history = new List<ServiceResult>
            {
                new ServiceResult(start, start.AddMinutes(3), request("A1", "skill")),
                // An appointment's "dummy" skill is kept as no skill.
                new ServiceResult(start.AddHours(1), start.AddHours(2), request(ServiceRequest.DUMMY_SKILL, "appoint")),
            };
            ServiceResult.Save(history);
            // A short or blank row is skipped, and the rows after it are still read.
            string saved = File.ReadAllText(ServiceResult.HISTORY_FILE);
            // This puts a "short" row and a blank row after every saved row.
            File.WriteAllText(ServiceResult.HISTORY_FILE, saved.Replace(Environment.NewLine, Environment.NewLine + "short" + Environment.NewLine + Environment.NewLine));
            File.AppendAllText(ServiceResult.HISTORY_FILE, Environment.NewLine + "not a date,x,y,z");

            var loaded = ServiceResult.Load();
            Assert.Equal(new[] { start, start.AddHours(1) }, loaded.Select(r => r.StartTime));
            Assert.Equal(new[] { start.AddMinutes(3), start.AddHours(2) }, loaded.Select(r => r.EndTime));
            Assert.Equal(new[] { "Bob", "Bob" }, loaded.Select(r => r.Contact.Name));
            // The dummy skill of the appointment comes back as an empty skill name.
            Assert.Equal(new[] { "A1", "" }, loaded.Select(r => r.Skill.Name));
        }
    }
}
