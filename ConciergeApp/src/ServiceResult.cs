/*
 * Holds one finished service as start and end times, a contact and a skill, and stores a list of
 * them as a Shift_JIS CSV file. Save writes each result's ToString output as one row, replacing
 * the file. Load reads rows back through the string constructor, skipping rows it cannot parse,
 * and returns an empty list if the file cannot be read. ContactFormatter and SkillInfoFormatter
 * expose contact and skill fields through IFormattable format letters.
 */
namespace ConciergeApp {
	using System;
	using System.Linq;

	/// <summary>
	/// サービスの結果（勤務履歴）を保持するクラスです。
	/// </summary>
	public class ServiceResult {

		private static readonly log4net.ILog log =
			log4net.LogManager.GetLogger(typeof(ServiceResult));

		public ServiceResult(DateTime startTime, DateTime endTime, ServiceRequest request) {
			StartTime = startTime;
			EndTime = endTime;
			Contact = new ContactFormatter(request.Contact);

			// A request carrying DUMMY_SKILL is recorded with an empty skill name. The name is
			// cleared on request.Skill itself before Skill is taken from it.
			if(request.Skill.Name == ServiceRequest.DUMMY_SKILL) {
				request.Skill.Name = "";
			}
			Skill = request.Skill;
		}

		public ServiceResult(string start, string end, string name, string skill) {
			StartTime = System.DateTime.Parse(start);
			EndTime = System.DateTime.Parse(end);
			vc_cli.Contact.Builder builder = new vc_cli.Contact.Builder();
			builder.name(name);
			// A CSV row holds only the name, so the rebuilt contact carries just a name.
			Contact = new ContactFormatter(new Utility.ContactWrapper(new vc_cli.Contact(builder)));

			Skill = new SkillInfo(skill);
		}

		public DateTime StartTime { get; protected set; }

		public DateTime EndTime { get; protected set; }

		/// <summary>暗号化されていない値。表示時に暗号化をすること</summary>
		public ContactFormatter Contact { get; protected set; }

		/// <summary>暗号化されていない値。表示時に暗号化をすること</summary>
		public SkillInfo Skill { get; protected set; }

		/// <summary>
		/// Fields are not quoted; on reading, the fields between the times and the last one make
		/// the name, so a comma in a name is kept.
		/// </summary>
		public override string ToString() {
			// The '/' and ':' in the format are the current culture's separators, and Load parses
			// the times with DateTime.Parse under the same culture.
			return string.Format("{0},{1},{2},{3}",
							StartTime.ToString("yyyy/MM/dd HH:mm:ss"),
							EndTime.ToString("yyyy/MM/dd HH:mm:ss"),
							Contact.Name,
							Skill.Name);
		}

		/// <summary>
		/// The setting holds the name of an environment variable, and that variable's value is used
		/// as the folder.
		/// </summary>
		public static string HISTORY_FILE = System.Environment.GetEnvironmentVariable(Properties.Settings.Default.LocalUserAppDataPathWithoutVersion) + "\\ServiceHistory.csv";

		public static void Save(System.Collections.Generic.List<ServiceResult> history) {

			if(log.IsInfoEnabled) {
				log.InfoFormat("Save service history.");
			}

			// Rows are joined with NewLine, so no line break follows the last row; an empty
			// history writes an empty file.
			string csvText = string.Join(Environment.NewLine, history.Select(s => s.ToString()));
			try {
				System.IO.StreamWriter sw = new System.IO.StreamWriter(HISTORY_FILE, false, System.Text.Encoding.GetEncoding("shift_jis"));
				sw.Write(csvText);
				sw.Close();
			}catch(System.Exception ex) {
				if(log.IsWarnEnabled) {
					log.WarnFormat("Service history save error. {0}", ex.Message);
				}
			}
		}

		public static System.Collections.Generic.List<ServiceResult> Load() {

			if(log.IsInfoEnabled) {
				log.InfoFormat("Load service history.");
			}

			var history = new System.Collections.Generic.List<ServiceResult>();
			try {
				using(System.IO.StreamReader sr = new System.IO.StreamReader(HISTORY_FILE, System.Text.Encoding.GetEncoding("shift_jis"))) {
					while(!sr.EndOfStream){
						string row = sr.ReadLine();
						// Rows with fewer than three fields throw and are logged and skipped. The
						// last field is the skill; those between the times and it are the name.
						var fields = row.Split(',');

						try {
							// For example, a row with five fields gives fields 2 and 3 rejoined
							// with a comma as the name and field 4 as the skill. With exactly
							// three fields the name is empty.
							history.Add(new ServiceResult(fields[0], fields[1], string.Join(",", fields, 2, fields.Length - 3), fields[fields.Length - 1]));
						}catch(System.Exception ex) {
							if(log.IsWarnEnabled) {
								log.WarnFormat("Service history {0} parse error. {1}", row, ex.Message);
							}
						}
					}
					sr.Close();
				}
			}catch(System.Exception ex) {
				if(log.IsWarnEnabled) {
					log.WarnFormat("Service history load error. {0}", ex.Message);
				}
			}
			return history;
		}
	}

	public class ContactFormatter : IFormattable{

		private readonly Utility.IContact contact;

		public ContactFormatter(Utility.IContact contact) {
			this.contact = contact;
		}

		public string Name {
			get {
				return contact!=null? contact.DisplayName:"";
			}
		}
		public string Role {
			get {
				return contact != null ? contact.Role : "";
			}
		}
		public string Jid {
			get {
				return contact != null ? contact.getJid() : "";
			}
		}
		public string Cid {
			get {
				return contact != null ? contact.getCid() : "";
			}
		}

		#region IFormattable メンバ

		/// <summary>
		/// Format "C", null or any unknown letter returns the cid. A null contact makes every
		/// property an empty string.
		/// </summary>
		public string ToString(string format, IFormatProvider formatProvider) {
			switch (format) {
				case "C":
				default:
					return Cid;
				case "N":
					return Name;
				case "R":
					return Role;
				case "J":
					return Jid;
			}
		}

		#endregion
	}

	public class SkillInfoFormatter : IFormattable{

		private readonly SkillInfo skillInfo;

		public SkillInfoFormatter(SkillInfo skillInfo) {
			this.skillInfo = skillInfo;
		}

		#region IFormattable メンバ

		/// <summary>
		/// Only "N" yields the skill name; every other format gives an empty string.
		/// </summary>
		public string ToString(string format, IFormatProvider formatProvider) {
			switch (format) {
				case "N":
					return skillInfo.Name;
				default:
					return "";
			}
		}

		#endregion
	}
}
