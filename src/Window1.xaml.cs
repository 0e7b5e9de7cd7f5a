/*
 * Lets the user pick a show folder, takes the folder's last path segment as the series name, and
 * on Fetch runs FetchMetadata on a background STA thread after copying the checkbox options into
 * fields. That worker gets the series from TheTVDB, or reuses the id cached in series.xml, asking
 * the user to confirm through dialogs. It can then move episode files into "Season N" subfolders,
 * write series and per-episode XML, download posters and rename files. The worker reaches the UI
 * only through Log, UpdateHeader and the MetadataCompleted event, which marshal to the dispatcher.
 * While t is non-null a run is active and Fetch acts as Cancel; options are loaded from Settings
 * at startup and saved on closing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows;
using System.Xml;
using System.Text.RegularExpressions;
using TVScout.Properties;
using System.Windows.Controls;
using Forms = System.Windows.Forms;
using System.Windows.Markup;

namespace TVScout
{
	public partial class Window1 : Window
	{

		/// <summary>
		/// These delegates let UpdateHeader, Log and ResetUI re-invoke themselves on the UI thread
		/// through Dispatcher.Invoke.
		/// </summary>
		public delegate void stringDelegate(string s);
		public delegate bool boolDelegate(CheckBox s);
		public delegate void MetadataCompletedHandler(string reason);
		/// <summary>
		/// Raised once at the end of each run, whether cancelled, aborted or completed; the
		/// constructor subscribes ResetUI to it.
		/// </summary>
		public event MetadataCompletedHandler MetadataCompleted;

		const string APIKey = "YOUR_API_KEY";
		const string urlSeriesID = @"http://www.thetvdb.com/api/GetSeries.php?seriesname=";
		/// <summary>
		/// The key is part of the path; fetchSeries appends the series id and "/all/" to get the
		/// series and all of its episodes in one document.
		/// </summary>
		const string urlMetadata = @"http://www.thetvdb.com/api/" + APIKey + "/series/";

		List<int> seasons = new List<int>();

		/// <summary>
		/// Set by btnBrowse_Click from the chosen folder, so "D:\TV\Lost" gives the series name
		/// "Lost".
		/// </summary>
		string seriesName;
		string folder;
		/// <summary>
		/// The worker thread; non-null means a run is in progress, and it is cleared by ResetUI or
		/// by an abort.
		/// </summary>
		Thread t;

		//options
		bool forceUpdate = false;
		/// <summary>
		/// These options are copied from the checkboxes on each Fetch, because the worker reads
		/// plain fields and WPF controls may only be touched on the UI thread.
		/// </summary>
		bool getSeriesPosters = false;
		bool getSeasonPosters = false;
		bool getEpisodePosters = false;
		bool renameFiles = false;
		bool moveFiles = false;
		/// <summary>
		/// A String.Format pattern with {0} series name, {1} two-digit season, {2} episode name and
		/// {3} two-digit episode number. For example "{0} - S{1}E{3} - {2}" with Lost, season 1,
		/// episode 2 "Pilot" gives "Lost - S01E02 - Pilot".
		/// </summary>
		string renameFormat = "";
		public Window1()
		{
			// InitializeComponent creates the controls, so it must run before the settings are
			// written into them.
			this.InitializeComponent();
			
			//Load settings
			txtRenameFormat.Text = Settings.Default.fileformat;
            chkForceUpdate.IsChecked = Settings.Default.forceUpdate;
			chkRename.IsChecked = Settings.Default.renameFiles;
			chkSeasonPosters.IsChecked = Settings.Default.getSeasonPosters;
			chkMove.IsChecked = Settings.Default.moveFiles;
			chkEpPosters.IsChecked = Settings.Default.getEpisodePosters;
			chkSeriesPosters.IsChecked = Settings.Default.getSeriesPosters;

			//Events
			this.MetadataCompleted += new MetadataCompletedHandler(ResetUI); 
		}

		private void UpdateHeader(string header)
		{
			// From the worker thread this calls itself again through the dispatcher and blocks
			// until the header is set; Log and ResetUI follow the same pattern.
			if (!this.Dispatcher.CheckAccess())
				this.Dispatcher.Invoke(
				   System.Windows.Threading.DispatcherPriority.Normal,
				   new stringDelegate(UpdateHeader),
				   header);
			else
				this.expProgress.Header = header;
		}

		private void Log(string text)
		{
			if (!this.Dispatcher.CheckAccess())
				this.Dispatcher.Invoke(
				   System.Windows.Threading.DispatcherPriority.Normal,
				   new stringDelegate(Log),
				   text);
			else
				this.rtbLog.AppendText(text + "\r");
		}

		/// <summary>
		/// Runs on the UI thread. Clearing t makes the next Fetch click start a new run instead of
		/// aborting one.
		/// </summary>
		private void ResetUI(string reason)
		{
			if (!this.Dispatcher.CheckAccess())
				this.Dispatcher.Invoke(
				   System.Windows.Threading.DispatcherPriority.Normal,
				   new MetadataCompletedHandler(ResetUI),
				   reason);
			else
			{
				btnFetch.Content = "Fetch Data";
				Log(reason);
				t = null;
			}
		}

		/// <summary>
		/// Body of the worker thread. It gets the series, writes the series poster and series.xml,
		/// optionally moves files, then scans the "Season N" folders. Moving has to come before the
		/// scan, because the scan only looks inside those folders.
		/// </summary>
		private void FetchMetadata(string seriesName)
		{
			Log("------" + seriesName);
			Log("Fetching MetaData");
			
			// A null result means the user closed a dialog or an error message was already shown.
			Series s = fetchSeries(seriesName, folder);
			if(s == null)
			{
				MetadataCompleted("Cancelled");
				return;
			}
			Log("MetaData Retrieved");
			UpdateHeader("Processing " + s.name);

			// The poster is downloaded when folder.jpg is missing or force update is on.
			if (s.posterUrl != "" && getSeriesPosters && (forceUpdate || !File.Exists(folder + @"\folder.jpg")))
			{
				s.FetchPoster();
				if (s.poster != null)
					s.poster.Save(folder + @"\folder.jpg");
			}
			// series.xml doubles as a cache: on later runs fetchSeries reads the series id from it
			// and skips the search dialogs.
			if (forceUpdate || !File.Exists(folder + @"\series.xml"))
			{
				StreamWriter sw = new StreamWriter(folder + @"\series.xml");
				sw.Write(s.xml);
				sw.Close();
			}

			if (moveFiles)
			{
				DirectoryInfo di = new DirectoryInfo(folder);
				// Only files directly in the show folder are moved, and any file whose name
				// matches is moved, whatever its extension.
				foreach (FileInfo f in di.GetFiles())
				{
					// Accepts "1x02", "S01E02" or a three-digit "102"; groups 1 and 2 hold the whole
					// season number of the first two forms.
					Match m = Regex.Match(f.Name, @"([0-9]{1,2})x[0-9]{1,2}|S([0-9]{1,2})E[0-9]{1,2}|([0-9]{1})[0-9]{2}", RegexOptions.IgnoreCase);
					if (m.Success)
					{
						string season; //season subfolder must be named "Season x" for the detection to work
						// Parsed to drop leading zeros, so "S01E02" goes into "Season 1".
						if (String.Compare(m.Value.Substring(0, 1), "s", true) == 0) // value starting with "S"
							season = int.Parse(m.Groups[2].Value).ToString(); // for S00E00 episode naming format
						else if (m.Value.Length == 3) // single-digit season ("123")
							season = Convert.ToString(m.Value[0]);
						else // "1x02" or "12x03" format
							season = int.Parse(m.Groups[1].Value).ToString();
						// For "show.1x02.avi" group 1 gives "1", and for "show 305.avi" the
						// three-digit match "305" gives "3"; either way the file goes into
						// folder\Season N\.
						string folderPath = folder + @"\Season " + season + @"\";
						if (!Directory.Exists(folderPath))
							Directory.CreateDirectory(folderPath);
						// Fails if the target already holds a file of that name; the file stays and
						// the error is logged.
						try
						{
							File.Move(f.FullName, folderPath + f.Name);
						}
						catch (IOException ex)
						{
							Log("Error! :" + ex.Message);
						}
					}
				}
			}
			// Season numbers are kept as they appear in the folder names, so "Season 03" yields
			// "03". That text rebuilds the real folder path, while int.Parse turns it into 3 for
			// the lookup.
			List<string> seasonNumbers = new List<string>();
			DirectoryInfo tvFolder = new DirectoryInfo(folder);
			foreach (DirectoryInfo d in tvFolder.GetDirectories())
			{
				//get season number
				Regex reg = new Regex(@"Season ([0-9]+)", RegexOptions.IgnoreCase);
				MatchCollection mc = reg.Matches(d.Name);
				if (mc.Count > 0)
				{
					seasonNumbers.Add(mc[0].Groups[1].Captures[0].Value);
				}
			}
			foreach (string seasonNr in seasonNumbers)
			{
				Log("Found Season " + seasonNr);
				UpdateHeader("Processing " + s.name + ", Season " + seasonNr);
				// Seasons is indexed by season number; a null entry means TheTVDB listed no
				// episodes for that season, and the folder is skipped.
				Season season = s.Seasons[int.Parse(seasonNr)];
				if (season != null)
				{
					if (season.posterUrl != "" && getSeasonPosters && (forceUpdate || !File.Exists(folder + @"\Season " + seasonNr + @"\folder.jpg")))
					{
						Log("Fetching Season Poster");
						UpdateHeader("Processing " + s.name + ", Season " + seasonNr + ", fetching poster");
						season.FetchPoster();
						if (season.poster != null)
							season.poster.Save(folder + @"\Season " + seasonNr + @"\folder.jpg");
					}

					DirectoryInfo di = new DirectoryInfo(folder + @"\Season " + seasonNr);
					foreach (FileInfo f in di.GetFiles())
					{
						// Each file has its own try, so one failing file is logged and the loop
						// moves on to the next.
						try
						{
							// The extension is compared case-sensitively, so a file ending in
							// ".AVI" is skipped.
							if (f.Extension == ".mkv" || f.Extension == ".avi" || f.Extension == ".mp4" || f.Extension == ".mpg"
								 || f.Extension == ".mpeg" || f.Extension == ".ogm" || f.Extension == ".wmv" || f.Extension == ".divx")
							{
								// The alternatives are "1x23", "S01E23", three digits "123" and a
								// bare two-digit "23". For "S02E05" group 2 gives 5, "Show 305"
								// gives 5, "1x23" falls to group 1 and gives 23, and "Show 12"
								// gives 12.
								Match m = Regex.Match(f.Name, @"[0-9]{1,2}x([0-9]{1,2})|S[0-9]{1,2}E([0-9]{1,2})|([0-9]{1})([0-9]{2})|([0-9]{2})", RegexOptions.IgnoreCase);
								if (m.Success)
								{
									int episodeNumber;
									if (String.Compare(m.Value.Substring(0, 1), "s", true) == 0)
										episodeNumber = int.Parse(m.Groups[2].Captures[0].Value); // "S00E00" format
									else if (m.Value.Length == 3)
										episodeNumber = int.Parse(m.Value.Substring(1)); // "123" format
									else if (m.Value.Length == 2)
										episodeNumber = int.Parse(m.Value); // "12" format
									else
										episodeNumber = int.Parse(m.Groups[1].Captures[0].Value); // "1x23" format
									// When TheTVDB lists no such episode, episode is null and the
									// next use of its members throws, which the per-file catch
									// logs.
									Episode episode = season.Episodes[episodeNumber];
									string metadataFolder = f.DirectoryName + @"\metadata";

									string baseName = "";
									if (renameFiles)
									{
										// Tags and slashes are removed because a slash would act
										// as a path separator. This changes the name stored in the
										// Series, so the log line below shows the cleaned name.
										episode.name = Regex.Replace(episode.name, @"<(.|\n)*?>", string.Empty);
										episode.name = episode.name.Replace(@"\", string.Empty);
										episode.name = episode.name.Replace(@"/", string.Empty);
										baseName = string.Format(renameFormat, s.name, season.id.ToString().PadLeft(2,'0'), episode.name, episodeNumber.ToString().PadLeft(2, '0'));
										// Windows does not allow "?" or ":" in file names.
										baseName = baseName.Replace("?", "").Replace(":", "");
									}
									else
									{
										// Without renaming, the XML and poster files are named
										// after the video's own name minus its extension.
										baseName = f.Name.Replace(f.Extension, string.Empty);
									}

									UpdateHeader("Processing " + s.name + ", Season " + seasonNr + ", Episode " + episodeNumber);
									Log("Found Episode \"" + episodeNumber + " - " + episode.name + "\"");
									if (renameFiles)
									{
										// File.Move does not update f, so f.FullName still holds
										// the old path. The checks below therefore look for .srt,
										// .idx and .sub files with the original name and give them
										// the new base name.
										File.Move(f.FullName, f.DirectoryName + @"\" + baseName + f.Extension);

										if (File.Exists(f.FullName.Replace(f.Extension, string.Empty) + ".srt"))
											File.Move(f.FullName.Replace(f.Extension, string.Empty) + ".srt", f.DirectoryName + @"\" + baseName + ".srt");

										if (File.Exists(f.FullName.Replace(f.Extension, string.Empty) + ".idx"))
											File.Move(f.FullName.Replace(f.Extension, string.Empty) + ".idx", f.DirectoryName + @"\" + baseName + ".idx");

										if (File.Exists(f.FullName.Replace(f.Extension, string.Empty) + ".sub"))
											File.Move(f.FullName.Replace(f.Extension, string.Empty) + ".sub", f.DirectoryName + @"\" + baseName + ".sub");
									}
									// The metadata folder sits next to the episode files and is
									// created and hidden once, by the first episode that needs it.
									if (!Directory.Exists(metadataFolder))
									{
										Directory.CreateDirectory(metadataFolder);
										//Hide folder
										DirectoryInfo dif = new DirectoryInfo(metadataFolder);
										if ((dif.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden) //check if folder isn't hidden already
											dif.Attributes = dif.Attributes | FileAttributes.Hidden;
									}
									// Naming the XML after baseName pairs it with the video,
									// including a renamed one.
									if (forceUpdate || !File.Exists(metadataFolder + @"\" + baseName + @".xml"))
									{
										StreamWriter sw = new StreamWriter(metadataFolder + @"\" + baseName + @".xml");
										sw.Write(episode.xml);
										sw.Close();
									}

									Log("Fetching Episode Poster");
									if (episode.posterUrl != "" && getEpisodePosters && (forceUpdate || !File.Exists(metadataFolder + @"\" + episode.posterName)))
									{
										episode.FetchPoster();
										episode.poster.Save(metadataFolder + @"\" + episode.posterName);
									}
								}
							}
						}
						catch (Exception ex)
						{
							Log("Error! :" + ex.Message);
						}
					}
				}
			}
			Log("Done!");
			UpdateHeader(s.name + " completed!");
			// This raises ResetUI, which restores the button and logs the reason.
			MetadataCompleted("Completed Successfully");
		}

		/// <summary>
		/// XmlReader.Create accepts both file paths and http URLs, so the same loader reads the
		/// cached series.xml and TheTVDB replies. With DtdProcessing.Prohibit, any DTD in the input
		/// throws XmlException, and loading into an existing doc replaces its content.
		/// </summary>
		private static void LoadXml(XmlDocument doc, string path)
		{
			XmlReaderSettings settings = new XmlReaderSettings();
			settings.DtdProcessing = DtdProcessing.Prohibit;
			using (XmlReader reader = XmlReader.Create(path, settings))
				doc.Load(reader);
		}

		/// <summary>
		/// Runs on the worker thread but still opens WPF dialogs, which works because the thread is
		/// started as STA. Returns null when the user cancels or after an error has been shown.
		/// </summary>
		private Series fetchSeries(string SeriesName, string folder)
		{
			int seriesId;
			try
			{
				XmlDocument doc;
				XmlNode root;
				XmlNodeList searchList;

				// The root of the cached series.xml is the Series element, whose <id> child holds
				// the TheTVDB id.
				if (File.Exists(folder + @"\series.xml"))
				{
					doc = new XmlDocument();
					LoadXml(doc, folder + @"\series.xml");
					root = doc.DocumentElement;
					seriesId = int.Parse(root.SelectSingleNode("id").InnerText);
				}
				else
				{
					//Search series
					doc = new XmlDocument();
					// Escaping keeps spaces and symbols valid in the query, so "Doctor Who" is
					// sent as "Doctor%20Who".
					string indexPath = urlSeriesID + Uri.EscapeDataString(SeriesName);
					LoadXml(doc, indexPath);
					root = doc.DocumentElement;
					searchList = root.SelectNodes("/Data/Series");
					//Nothing found, ask the user for another name; it becomes the series' name
					while (searchList.Count == 0)
					{
						SearchSeries searchWindow = new SearchSeries(SeriesName);
						// ShowDialog returns bool? and is cast here; a cancelled search ends the
						// whole fetch with null.
						if (!(bool)searchWindow.ShowDialog())
							return null;
						SeriesName = searchWindow.seriesName;
						LoadXml(doc, urlSeriesID + Uri.EscapeDataString(SeriesName));
						searchList = doc.SelectNodes("/Data/Series");
					}
					//Ask the user to approve what series to fetch
					SelectSeries selectWindow = new SelectSeries(searchList);
					if (!(bool)selectWindow.ShowDialog())
						return null;
					seriesId = selectWindow.selectedSeries;
				}

				//Fetch series data
				LoadXml(doc, urlMetadata + seriesId + @"/all/");
				// Loading into doc replaced the search results, so the root has to be read again.
				root = doc.DocumentElement;
				searchList = root.SelectNodes("/Data/Series");
				string posterPath = searchList[0].SelectSingleNode("poster").InnerText;

				// With the XML declaration as node 0, node 1 is <Data> and its first child is the
				// <Series> element. That element's outer XML is what series.xml stores and what
				// the cache path reads <id> from.
				string rawXML = doc.ChildNodes[1].ChildNodes[0].OuterXml;

				Series s = new Series(seriesId, SeriesName, posterPath, rawXML);

				//Get Episode list
				searchList = root.SelectNodes(@"/Data/Episode");
				foreach (XmlNode episode in searchList)
				{
					//create full raw xml, with item around it
					string episodeRawXml = "<Item>" + episode.InnerXml + "</Item>";
					//fetch episode data
					string episodeID = episode["id"].InnerText;
					int seasonNumber = int.Parse(episode["SeasonNumber"].InnerText);
					int episodeNumber = int.Parse(episode["EpisodeNumber"].InnerText);
					string episodeName = episode["EpisodeName"].InnerText;
					string episodeFilename = episode["filename"].InnerText;

					// A Season is created the first time one of its episodes appears; a later
					// episode with the same numbers replaces the earlier one.
					if (s.Seasons[seasonNumber] == null)
					{
						s.Seasons[seasonNumber] = new Season(seasonNumber, seriesId);
					}
					s.Seasons[seasonNumber].Episodes[episodeNumber] = new Episode(episodeNumber, episodeName, episodeRawXml, episodeFilename);
				}
				return s;
			}
			catch (System.IndexOutOfRangeException)
			{
				// An IndexOutOfRangeException raised while building the series, such as a season
				// or episode number beyond what Seasons or Episodes hold, ends up here, and the
				// run ends as cancelled.
				System.Windows.MessageBox.Show("There were over 200 Episodes returned from TheTVDB, which causes a few funny things to happen this version of TVScout.\n\rOperations have been cancelled.\n\r\n\rWe *will* address the episode number limit soon!");
				return null;
			}
			catch (Exception ex)
			{
				// Any other failure, such as a network or XML parse error, is shown to the user
				// and also ends the run as cancelled.
				System.Windows.MessageBox.Show("Unknown error. Error message:" + ex.Message);
				return null;
			}
		}

		/// <summary>
		/// Toggles between starting a run and aborting the active one.
		/// </summary>
		private void btnFetch_Click(object sender, RoutedEventArgs e)
		{
			if (t != null)
			{
				// The aborted worker does not reach its own completion call, so MetadataCompleted
				// is raised here to reset the UI.
				t.Abort();
				t = null;
				MetadataCompleted("Operation aborted");
				return;
			}
			if (!string.IsNullOrEmpty(seriesName))
			{
				forceUpdate = chkForceUpdate.IsChecked.Value;
				renameFiles = chkRename.IsChecked.Value;
				getSeasonPosters = chkSeasonPosters.IsChecked.Value;
				moveFiles = chkMove.IsChecked.Value;
				renameFormat = txtRenameFormat.Text;
				getEpisodePosters = chkEpPosters.IsChecked.Value;
				getSeriesPosters = chkSeriesPosters.IsChecked.Value;
				expProgress.Visibility = Visibility.Visible;
				btnFetch.Content = "Cancel";
				rtbLog.Document.Blocks.Clear();
				// The delegate reads the seriesName field when the thread runs.
				t = new Thread(new ThreadStart(delegate { FetchMetadata(seriesName); }));
				// STA is required because the worker opens WPF windows such as SearchSeries and
				// SelectSeries.
				t.SetApartmentState(System.Threading.ApartmentState.STA);
				t.Start();
			}
			else
			{
				System.Windows.MessageBox.Show("Browse for a folder first");
			}
		}

		/// <summary>
		/// Uses a file dialog to pick a folder. The fake file name, CheckFileExists off and a
		/// filter that matches no files let the user confirm a folder; GetDirectoryName then turns
		/// "D:\TV\Lost\[Get Folder...]" into "D:\TV\Lost".
		/// </summary>
		private void btnBrowse_Click(object sender, RoutedEventArgs e)
		{
			Forms.OpenFileDialog dlg = new Forms.OpenFileDialog();
			dlg.Title = "Please choose a folder";
			dlg.CheckFileExists = false;
			dlg.FileName = "[Get Folder...]";
			dlg.Filter = "Folders|no.files";

			if (dlg.ShowDialog() == Forms.DialogResult.OK)
			{
				folder = Path.GetDirectoryName(dlg.FileName);
				// GetDirectoryName returns null for a root path, and then nothing is set.
				if ((folder != null) && (folder.Length > 0))
				{
					txtBaseDir.Text = folder;
					String[] parts = folder.Split(new char[] { '\\' });
					seriesName = parts[parts.Length - 1];
					btnFetch.IsEnabled = true;
				}
			}
		}

		//Rename checkbox checked
		private void chkRename_Checked(object sender, RoutedEventArgs e)
		{
			// grdRename may not exist yet if this event fires while the XAML is still loading.
			if (grdRename != null)
				grdRename.IsEnabled = true;
		}
		//Rename checkbox unchecked
		private void chkRename_Unchecked(object sender, RoutedEventArgs e)
		{
			if (grdRename != null)
				grdRename.IsEnabled = false;
		}

		//Closing, save options to settings
		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Writes the current control values back to Settings so the next start restores them.
			Settings.Default.fileformat = txtRenameFormat.Text;
            Settings.Default.forceUpdate = chkForceUpdate.IsChecked.Value;
			Settings.Default.renameFiles = chkRename.IsChecked.Value;
			Settings.Default.getSeriesPosters = chkSeriesPosters.IsChecked.Value;
			Settings.Default.getSeasonPosters = chkSeasonPosters.IsChecked.Value;
			Settings.Default.getEpisodePosters = chkEpPosters.IsChecked.Value;
			Settings.Default.moveFiles = chkMove.IsChecked.Value;
			Settings.Default.Save();
		}

		//Expanders, change window height to fit both open expanders, or just the one
		private void expander1_Expanded(object sender, RoutedEventArgs e)
		{
			((System.Windows.Controls.Expander)sender).Height = 282;
			// Opening an expander makes it 282 tall and grows the window to at least 463 so the
			// content fits.
			if(this.Height<463)
				this.Height = 463;
		}

		private void expander1_Collapsed(object sender, RoutedEventArgs e)
		{
			((System.Windows.Controls.Expander)sender).Height = 23;
			// The window shrinks only once both expanders are back at 23, by 283 - 38 = 245, so
			// 463 becomes 218.
			if (this.Height >= 463 && expProgress.Height == 23 && expander1.Height == 23)
				this.Height -= (283 - 38);
		}
	}
}
