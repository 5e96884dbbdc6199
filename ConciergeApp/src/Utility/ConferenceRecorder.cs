/*
 * Drives one conference recording through its life. The constructor builds a base file name from
 * the two participants' display names and the start time, plus a timestamped temporary file name.
 * startRecordingConference checks free disk space and tells the recorder to write to that
 * temporary file, and stopRecordingConference asks it to stop. The recorder reports back through
 * the RecordListener callbacks, which advance recordingState and raise app events. When recording
 * completes, or fails after it had begun, saveRecordingFile hands the temporary file to
 * ResourceSaver, which moves it into the configured or default folder under a final name; the
 * callbacks, and so the state moves past Starting, come only after addListener.
 */
using System.Collections.Generic;
using System;
using System.Runtime.InteropServices;
using vc_cli;
using System.IO;
using ConciergeApp.States;
using log4net;
using attributeGroup = vc_cli.RecorderSourceAttribute.AttributeGroup;
using uid = vc_cli.RecorderSourceAttribute.UserID;
using System.Text.RegularExpressions;
using ConciergeApp.Properties;
using ConciergeApp.Utility;


namespace ConciergeApp.Utility
{
    public class ConferenceRecorder : IConferenceRecorder, RecordListener
    {
        /// <summary>
        /// Used as a regular expression in onRecordingError; it holds no regex metacharacters, so
        /// it matches as a plain substring of the recorder's error message.
        /// </summary>
        protected static readonly string MESSAGE_PATTERN_ILLEGAL_STATE_CHANGE = "An illegal state change was requested";
        private static readonly ILog log = LogManager.GetLogger(typeof(ConferenceRecorder));

        private static Properties.Settings settings = Properties.Settings.Default;
        /// <summary>
        /// Fallback save folder when RecordSaveFolderPath is empty: the current user's Music
        /// folder.
        /// </summary>
        private static readonly string DEFAULT_OUTPUT_DIRECTORY = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyMusic);
        /// <summary>
        /// Drive checked for free space when no save folder is configured; DriveInfo accepts a bare
        /// drive letter.
        /// </summary>
        private static readonly string DEFAULT_DRIVE = "C";
        /// <summary>
        /// The setting holds the name of an environment variable, not a path. If that variable is
        /// unset this is empty, and Path.Combine with an empty first part returns the temp file
        /// name alone, so the file resolves against the current directory.
        /// </summary>
        private static readonly string USER_APP_DIR_FULLPATH = System.Environment.GetEnvironmentVariable(settings.LocalUserAppDataPathWithoutVersion)??"";
        /// <summary>
        /// Cap on each participant name in the file name, applied through
        /// ResourceSaver.limitNameLength.
        /// </summary>
        private static readonly int NAME_MAX_LENGTH = 100;
        /// <summary>
        /// Maps the requested format to the extension used for both the temporary and the saved
        /// file; a type missing here makes the constructor throw KeyNotFoundException at the
        /// lookup.
        /// </summary>
        private static readonly Dictionary<RecorderFileType, string> FILE_TYPES = new Dictionary<RecorderFileType, string>()
        {
            { RecorderFileType.WMA, ".wma" },
            { RecorderFileType.WMV, ".wmv" },
            { RecorderFileType.AAC, ".aac" },
            { RecorderFileType.MP4, ".mp4" }
        };

        protected IAppContext appContext;
        protected string fileName;
        protected string tmpFileName;
        protected RecorderFileType filetype;
        protected string ext;
        protected RecordingState recordingState;
        protected IRecorder recorder;

        /// <summary>
        /// Life cycle: None to Starting in startRecordingConference, Starting to Recording in
        /// onRecordingStarted, Recording to Stopping in stopRecordingConference, and back to None
        /// in onRecordingCompleted, in onRecordingError, or when the disk check fails.
        /// </summary>
        public enum RecordingState
        {
            None,
            Starting,
            Recording,
            Stopping
        };

        /// <summary>
        /// startTime must have a value, since its Value is read to build the file name; the
        /// recorder comes from the app context's current conference and is wrapped.
        /// </summary>
        public ConferenceRecorder(IAppContext appContext, DateTime? startTime, RecorderFileType fileType)
        {
           
            this.appContext = appContext;
            this.recorder = new RecorderWrapper(this.appContext.Conference.getRecorder());
            this.filetype = fileType;
            this.ext = FILE_TYPES[fileType];
            if (log.IsInfoEnabled)
            {
                log.InfoFormat("fileName{0}, extension:{1}", fileName, ext);
            }

            ResourceSaver saver = new ResourceSaver();

            // Both names are cut to 100 characters so the file name stays bounded; characters
            // invalid in file names are replaced later, in ResourceSaver.saveFile.
            string selfName = saver.limitNameLength(this.appContext.ContactManager.SelfContact.DisplayName, NAME_MAX_LENGTH);
            string otherName = saver.limitNameLength(this.appContext.CurrentRequest.UserName, NAME_MAX_LENGTH);

            if (log.IsInfoEnabled)
            {
                log.InfoFormat("concierge begin to record between {0} and {1} at {2}", selfName, otherName, startTime);
            }
           
            // Base name is self_other_start, with the start time to the minute (yyyyMMddHHmm);
            // saveRecordingFile appends a second timestamp and the extension.
            this.fileName = string.Format("{0}_{1}_{2}", selfName, otherName, startTime.Value.ToString("yyyyMMddHHmm"));
            // The temporary name carries the current time to the second, so instances created in
            // different seconds get different temp files; it stays in USER_APP_DIR_FULLPATH until
            // saved.
            this.tmpFileName = "tmp_"+ DateTime.Now.ToString("yyyyMMddHHmmss")+ext;
            

            this.recordingState = RecordingState.None;
        }

        /// <summary>
        /// Registers this instance for the recorder callbacks, which are what move recordingState
        /// past Starting and trigger the save.
        /// </summary>
        public void addListener()
        {
            recorder.addListener(this);
            if (log.IsInfoEnabled)
            {
                log.InfoFormat("ConferenceRecorder-listner is added to Recorder object {0}", GetHashCode());
            }
        }

        public void removeListener()
        {
            recorder.removeListener(this);
            if (log.IsInfoEnabled)
            {
                log.InfoFormat("ConferenceRecorder-listner is removed from Recorder object {0}", GetHashCode());
            }
        }

        /// <summary>
        /// Only acts from None; calls in any other state, including while a start is still pending,
        /// are logged and ignored.
        /// </summary>
        public void startRecordingConference()
        {
            if (this.recordingState == RecordingState.None)
            {
                // Set before the disk check, so a second call made meanwhile sees Starting and is
                // ignored.
                this.recordingState = RecordingState.Starting;
                DriveInfo drive;
                // The drive to check is the one for the configured save folder, or drive C when
                // none is configured.
                if (string.IsNullOrEmpty(settings.RecordSaveFolderPath))
                {
                    drive = new DriveInfo(DEFAULT_DRIVE);
                }
                else
                {
                    drive = new DriveInfo(settings.RecordSaveFolderPath);
                }
                // The threshold is in megabytes; e.g. a setting of 500 requires 500 × 1024 × 1024
                // = 524,288,000 free bytes. The long literals keep the product in 64-bit
                // arithmetic.
                long requiredFreeSpace = settings.RecordFreeSpaceThreshouldMB * 1024L * 1024L;
                if (drive.TotalFreeSpace < requiredFreeSpace)
                {
                    if (log.IsErrorEnabled)
                    {
                        log.ErrorFormat("Capacity shortage, FreeSpace:{0}", drive.TotalFreeSpace.ToString());
                    }
                    // State is reset before throwing so a later call can try again; the message
                    // comes from resources with the threshold, such as "500MB", filled in.
                    recordingState = RecordingState.None;
                    throw new Exception(string.Format(Properties.Resources.ErrorRecordLimitDiscSpace, settings.RecordFreeSpaceThreshouldMB + "MB"));

                   
                }
                if (log.IsInfoEnabled)
                {
                    log.InfoFormat("Start recording Conference.");
                }

                EncodingAttribute attribute = new EncodingAttribute(filetype);
                attribute.audioBitRate = settings.RecordBitRate;

                // Recording goes to the temporary file in the user app directory; the state stays
                // Starting until onRecordingStarted.
                this.recorder.start(
                    RecorderSourceType.CONFERENCE,
                    attribute,
                    Path.Combine(USER_APP_DIR_FULLPATH, tmpFileName),
                    false
                    );
            }
            else
            {
                if (log.IsWarnEnabled)
                {
                    log.WarnFormat("already recording started, so ignored.");
                }
            }
        }

        /// <summary>
        /// Only acts while Recording; the state moves to Stopping, and onRecordingCompleted later
        /// resets it to None and saves the file.
        /// </summary>
        public void stopRecordingConference()
        {
            if (this.recordingState == RecordingState.Recording)
            {
                if (log.IsInfoEnabled)
                {
                    log.InfoFormat("Stop recording Conference.");
                }
                this.recorder.stop();
                this.recordingState = RecordingState.Stopping;
            }
            else
            {
                if (log.IsWarnEnabled)
                {
                    log.WarnFormat("already stop recording is starting, so ignored.");
                }

            }
        }

        /// <summary>
        /// Throws when the temporary file is missing, with the resource message that the callers
        /// pass on in their events.
        /// </summary>
        protected void saveRecordingFile()
        {
            if (File.Exists(Path.Combine(USER_APP_DIR_FULLPATH, tmpFileName)))
            {
                if (log.IsInfoEnabled)
                {
                    log.InfoFormat("Start save recording Conference.");
                }

                ResourceSaver saver = new ResourceSaver();

                // Appends the save time, so the final name is self_other_start_saved plus the
                // extension, both times as yyyyMMddHHmm.
                string fileNameWithDatetime = string.Format("{0}_{1}", fileName, DateTime.Now.ToString("yyyyMMddHHmm"));
                // Kept apart from the field, so a second save in the same instance starts from the
                // same base name.
                string savedFileName = string.Format("{0}{1}", fileNameWithDatetime, ext);

                //ConfigsからOUTPUT_DIR取得できなかったら、初期値を設定
                string saveFolderPath;
                // An empty setting falls back to the Music folder; the start-time disk check reads
                // the same setting.
                if (string.IsNullOrEmpty(settings.RecordSaveFolderPath))
                {
                    saveFolderPath = DEFAULT_OUTPUT_DIRECTORY;
                }
                else
                {
                    saveFolderPath = settings.RecordSaveFolderPath;
                }

                // ResourceSaver replaces invalid characters, picks a free name with a bracketed
                // number and moves the temp file; its exceptions propagate to the callers.
                saver.saveFile(saveFolderPath, savedFileName, Path.Combine(USER_APP_DIR_FULLPATH, tmpFileName));

                if (log.IsInfoEnabled)
                {
                    log.InfoFormat("Complete save recording Conference.");
                }
            }
            else
            {
                if (log.IsWarnEnabled)
                {
                    log.WarnFormat("tmpRecordFile not exists.");
                }
                throw new Exception(Properties.Resources.ErrorRecordErrorOccurred);
            }
        }


        /// <summary>
        /// Uses RecordFreeSpaceWarningMB, not the start threshold, so callers can warn before a
        /// later start would be refused; an empty path checks drive C. Returns false when free
        /// bytes fall below the warning value in MB times 1024 × 1024.
        /// </summary>
        public bool isRecordingEnableNextTime(string drivePath)
        {
            DriveInfo drive;
            if (string.IsNullOrEmpty(drivePath))
            {
                drive = new DriveInfo(DEFAULT_DRIVE);
            }
            else
            {
                drive = new DriveInfo(drivePath);
            }
            long requiredFreeSpace = settings.RecordFreeSpaceWarningMB * 1024L * 1024L;
            if (drive.TotalFreeSpace < requiredFreeSpace)
            {
                if (log.IsErrorEnabled)
                {
                    log.ErrorFormat("Capacity shortage, FreeSpace:{0}", drive.TotalFreeSpace.ToString());

                }
                return false;
            }

            return true;
        }


        // listener methods

        public void onRecordingStarted()
        {
            if (log.IsInfoEnabled)
            {
                log.InfoFormat("onRecordingStarted called");
            }
            // Completes the Starting to Recording step, which stopRecordingConference requires.
            recordingState = RecordingState.Recording;
            appContext.triggerEvent(Event.EventType.SDKRecordingStarted);
        }

        public void onRecordingCompleted(string fileName)
        {
            if (log.IsInfoEnabled)
            {
                log.Info("onRecordingCompleted called");
            }
            // Reset first, so a new recording can start even if saving fails.
            recordingState = RecordingState.None;

            string recordingCompletedMessage = null;
            try
            {
                // A save failure does not escape the callback; its message rides on the completion
                // event, where null means the file was saved.
                saveRecordingFile();
            }
            catch (Exception e)
            {
                if (log.IsWarnEnabled)
                {
                    log.WarnFormat("saveRecordingFile() error occured in onRecordingCompleted.");
                }
                recordingCompletedMessage = e.Message;
            }

            appContext.triggerEvent(new SDKRecordingCompletedEvent(recordingCompletedMessage));
        }

        public void onRecordingError(RecorderException error)
        {
            if (log.IsErrorEnabled)
            {
                log.ErrorFormat("onRecordingError occured. state is {0}, error message is {1}",
                    recordingState,
                    error == null ? "" : error.Message
                    );

            }

            // this is a workaround for undesired error. when conference-exit is called, recorder catches leave event faster that Concierge CP design.           
            Regex pattern = new Regex(MESSAGE_PATTERN_ILLEGAL_STATE_CHANGE);

            // The error is dropped only when all three hold: a stop was requested, an error object
            // exists, and its message contains the illegal-state-change text; the state then stays
            // Stopping.
            if (recordingState == RecordingState.Stopping && error != null && pattern.IsMatch(error.Message)) 
            {
                if (log.IsErrorEnabled)
                {
                    log.Info("ignore error because Recorder catched conference-exit faster than app");
                }

                return;
            }

            string message = Properties.Resources.ErrorRecordErrorOccurred;
            // None and Starting report a failed start with nothing to save; Recording and Stopping
            // report a general error, and a save failure there is only logged so the error event
            // still fires.
            switch (recordingState)
            {
                case RecordingState.None:
                case RecordingState.Starting:
                    message = Properties.Resources.ErrorRecordStartFailed;
                    break;
                case RecordingState.Recording:
                case RecordingState.Stopping:
                    message = Properties.Resources.ErrorRecordErrorOccurred;

                    // エラー発生前に録画開始している場合、ファイルは作成されているため保存する。
                    try
                    {
                        saveRecordingFile();
                    }
                    catch (Exception e)
                    {
                        if (log.IsWarnEnabled)
                        {
                            log.WarnFormat("saveRecordingFile() error occured in SDKRecorderException. Message = {0}", e.Message);
                        }
                    }
                    break;
            }
           
            // Every error that is not dropped ends with the state at None, so
            // startRecordingConference accepts a new start.
            recordingState = RecordingState.None;

            appContext.triggerEvent(new SDKRecorderExceptionEvent(message));
        }

        /// <summary>
        /// Frame-size changes are only logged as ignored; the recording state is not touched.
        /// </summary>
        public void onRecordingVideoFrameChanged(EncodingAttribute.Size frameSize, VideoSourceType videoSourceType, bool frameMismatch)
        {
            if (log.IsWarnEnabled)
            {
                log.WarnFormat("Ignored: RecordListener.onRecordingVideoFrameChanged()");
            }

        }
    }
}
