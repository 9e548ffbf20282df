/*
 * Rewrites the CertSerial entry of a PodpisM.ini file from a small Windows Forms dialog. On load,
 * it fills the folder field from one of two install locations. The browse button lets the user
 * pick another folder. The change button reads the file line by line, replaces each CertSerial
 * line with a fixed value and writes the result back, then shows a message for success, a missing
 * file or a failed write.
 */
namespace balans_update
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.IO;
	using System.Text;
	using System.Windows.Forms;
	
	public class ChangeSeries : Form
	{
		private IContainer components;

		private Button button1;

		private TextBox PathTextBox;

		private Label label1;

		private Button button2;

		private OpenFileDialog openFileDialog1;

		private FolderBrowserDialog folderBrowserDialog1;

		public ChangeSeries() {
			InitializeComponent();
		}

		private void button1_Click(object sender, EventArgs e) {
			if (folderBrowserDialog1.ShowDialog() == DialogResult.OK) {
				// A backslash is appended because button2_Click joins the file name straight onto
				// the text box value with no separator.
				folderBrowserDialog1.SelectedPath = folderBrowserDialog1.SelectedPath + "\\";
				PathTextBox.Text = folderBrowserDialog1.SelectedPath;
			}
		}

		private void button2_Click(object sender, EventArgs e) {
			// The folder text must end in a separator: "c:\Program Files\" gives "c:\Program
			// Files\PodpisM.ini".
			string path = PathTextBox.Text.Trim() + "PodpisM.ini";
			if ((path != "") && File.Exists(path)) {
				// Changing ".ini" to ".ini" returns the same path, so the file is overwritten in
				// place.
				string iniPath = Path.ChangeExtension(path, ".ini");
				StreamReader streamReader = new StreamReader(path, Encoding.Default);
				string line;
				string content = "";
				while ((line = streamReader.ReadLine()) != null) {
					// A line containing the substring anywhere is replaced whole, and each such
					// line yields its own CertSerial line.
					if (line.IndexOf("CertSerial") >= 0) {
						content += "CertSerial=40E5 D6CF F65A 1803 0015 3DE9\r\n";
					}
					else {
						content = content + line + "\r\n";
					}
				}
				// The reader is closed before the write because the write targets the same file.
				streamReader.Close();
				try {
					File.WriteAllText(iniPath, content, Encoding.Default);
					MessageBox.Show("Обновление завершено.");
				}
				catch {
					MessageBox.Show("Недостаточно прав для изменения. Запустите программу от имени администратора.");
				}
			}
			else {
				MessageBox.Show("Файл 'PodpisM.ini' не найден.");
			}
		}

		/// <summary>
		/// The Program Files (x86) folder is checked first.
		/// </summary>
		private void ChangeSeries_Load(object sender, EventArgs e) {
			if (File.Exists("c:\\Program Files (x86)\\MinpromBalansGossuok\\PodpisM.ini")) {
				PathTextBox.Text = "c:\\Program Files (x86)\\MinpromBalansGossuok\\";
				folderBrowserDialog1.SelectedPath = "c:\\Program Files (x86)\\MinpromBalansGossuok\\";
			}
			else if (File.Exists("c:\\Program Files\\MinpromBalansGossuok\\PodpisM.ini")) {
				PathTextBox.Text = "c:\\Program Files\\MinpromBalansGossuok\\";
				folderBrowserDialog1.SelectedPath = "c:\\Program Files\\MinpromBalansGossuok\\";
			}
			else {
				PathTextBox.Text = "c:\\Program Files\\";
				folderBrowserDialog1.SelectedPath = "c:\\Program Files\\";
			}
		}

		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			button1 = new Button();
			PathTextBox = new TextBox();
			label1 = new Label();
			button2 = new Button();
			openFileDialog1 = new OpenFileDialog();
			folderBrowserDialog1 = new FolderBrowserDialog();
			SuspendLayout();
			button1.Location = new Point(194, 36);
			button1.Name = "button1";
			button1.Size = new Size(37, 23);
			button1.TabIndex = 0;
			button1.Text = "...";
			button1.UseVisualStyleBackColor = true;
			button1.Click += button1_Click;
			PathTextBox.Location = new Point(8, 38);
			PathTextBox.Name = "PathTextBox";
			PathTextBox.Size = new Size(178, 20);
			PathTextBox.TabIndex = 1;
			label1.AutoSize = true;
			label1.Location = new Point(8, 19);
			label1.Name = "label1";
			label1.Size = new Size(74, 13);
			label1.TabIndex = 2;
			label1.Text = "Путь к файлу";
			button2.Location = new Point(239, 35);
			button2.Name = "button2";
			button2.Size = new Size(75, 23);
			button2.TabIndex = 3;
			button2.Text = "Изменить";
			button2.UseVisualStyleBackColor = true;
			button2.Click += button2_Click;
			openFileDialog1.FileName = "openFileDialog1";
			AutoScaleDimensions = new SizeF(6f, 13f);
			AutoScaleMode = AutoScaleMode.Font;
			ClientSize = new Size(321, 77);
			Controls.Add(button2);
			Controls.Add(label1);
			Controls.Add(PathTextBox);
			Controls.Add(button1);
			Name = "ChangeSeries";
			Text = "Изменить серию";
			Load += ChangeSeries_Load;
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
