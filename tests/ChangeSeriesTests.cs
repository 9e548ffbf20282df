namespace balans_update
{
	using System.IO;
	using System.Reflection;
	using System.Windows.Forms;
	using Xunit;

	public class ChangeSeriesTests
	{
		private static object Field(object o, string name) {
			return o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(o);
		}

		private static ChangeSeries Shown() {
			ChangeSeries form = new ChangeSeries();
			form.Show();
			return form;
		}

		// A new empty folder, with the backslash that the program puts after a folder.
		private static string NewFolder() {
			return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName + "\\";
		}

		// Clicks a button of the form, accepts the dialog it opens and returns the message shown, if any.
		private static string Click(Form form, string button) {
			string text = null;
			Timer timer = new Timer { Interval = 200 };
			timer.Tick += (s, e) => {
				foreach (Form dialog in Application.OpenForms) {
					if (dialog.Modal) {
						timer.Stop();
						text = (string)Field(dialog, "msgbox_text");
						dialog.AcceptButton.PerformClick();
						return;
					}
				}
			};
			timer.Start();
			((Button)Field(form, button)).PerformClick();
			timer.Stop();
			return text;
		}

		[Fact]
		public void StartFillsThePathFromTheInstallFolder() {
			ChangeSeries form = Shown();
			Assert.Equal("Изменить серию", form.Text);
			Assert.Equal("c:\\Program Files\\", ((TextBox)Field(form, "PathTextBox")).Text);
			// Under Mono c:\Program Files\ is no drive: the program looks for a file of that whole name
			// in the current folder. A write would map its backslashes to folders, a move keeps them.
			string[] files = { "c:\\Program Files (x86)\\MinpromBalansGossuok\\PodpisM.ini", "c:\\Program Files\\MinpromBalansGossuok\\PodpisM.ini" };
			try {
				foreach (string file in files) {
					File.WriteAllText("PodpisM.ini", "");
					File.Move("PodpisM.ini", file);
				}
				Assert.Equal("c:\\Program Files (x86)\\MinpromBalansGossuok\\", ((TextBox)Field(Shown(), "PathTextBox")).Text);
			}
			finally {
				foreach (string file in files) {
					File.Delete(file);
				}
			}
		}

		[Fact]
		public void BrowsePutsTheChosenFolderInThePathBox() {
			ChangeSeries form = Shown();
			string folder = Path.GetTempPath().TrimEnd('/');
			((FolderBrowserDialog)Field(form, "folderBrowserDialog1")).SelectedPath = folder;
			Click(form, "button1");
			Assert.Equal(folder + "\\", ((TextBox)Field(form, "PathTextBox")).Text);
		}

		[Fact]
		public void ChangeRewritesEveryCertSerialLine() {
			string folder = NewFolder();
			File.WriteAllText(folder + "PodpisM.ini", "[Podpis]\r\nCertSerial=1\r\nName=x\r\n;CertSerial old\r\n");
			ChangeSeries form = Shown();
			((TextBox)Field(form, "PathTextBox")).Text = folder;
			Assert.Equal("Обновление завершено.", Click(form, "button2"));
			string serial = "CertSerial=40E5 D6CF F65A 1803 0015 3DE9\r\n";
			Assert.Equal("[Podpis]\r\n" + serial + "Name=x\r\n" + serial, File.ReadAllText(folder + "PodpisM.ini"));
		}

		[Fact]
		public void ChangeReportsAMissingFileOrAFailedWrite() {
			string folder = NewFolder();
			ChangeSeries form = Shown();
			TextBox path = (TextBox)Field(form, "PathTextBox");
			foreach (string text in new[] { "", folder }) {
				path.Text = text;
				Assert.Equal("Файл 'PodpisM.ini' не найден.", Click(form, "button2"));
			}
			Assert.Empty(Directory.GetFiles(folder));
			File.WriteAllText(folder + "PodpisM.ini", "CertSerial=1\r\n");
			// Mono empties a file whose write a share mode refuses, so only the message is checked.
			using (new FileStream(folder + "PodpisM.ini", FileMode.Open, FileAccess.Read, FileShare.Read)) {
				Assert.StartsWith("Недостаточно прав для изменения.", Click(form, "button2"));
			}
		}
	}
}
