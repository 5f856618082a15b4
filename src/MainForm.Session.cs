/*
 * Manages the main form's licensed session, its saved settings and the actions on the selected
 * list row. LoadSession reads a binary-serialized User from sessionPath and accepts it only when
 * startupLoader's current or legacy machine code matches the stored code. It then fills the
 * userName, userCode and expiry fields, which IsSessionValid and UpdateExpiryStatus check against
 * a time fetched through GetOnlineTime and FetchUrl. ResetSession disables the start and retry
 * buttons and deletes the session file, and is the fallback for a missing, mismatched or expired
 * session. LoadSettings reads or seeds configStore and a per-user file, which SaveSettings and
 * SaveUserData write back. The remaining methods resolve the selected row's file on disk, open it
 * according to openMode, launch playerPath with arguments from BuildCommandArguments, or write row
 * values to the database.
 */
using bdmtool;
using FFmpeg.AutoGen;
using log4net;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using System;
using System.Data.SQLite;
using System.Diagnostics;
using System.Drawing;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Windows.Forms;

	internal sealed partial class MainForm : Form
	{
		/// <summary>
		/// Returns true only when all three session fields are non-empty, the user name contains
		/// neither of two looked-up markers, and the date in expiryTextBox is on or after the
		/// online time. Empty fields return false silently and keep the session file. A marked name
		/// or a past expiry returns false after showing a message.
		/// </summary>
		private bool IsSessionValid()
		{
			bool result = false;
			// Fetched before the try block. GetOnlineTime never throws here because it falls back
			// to DateTime.Now on its own, so a failed network call leaves the check relying on the
			// local clock.
			DateTime onlineTime = this.GetOnlineTime();
			bool returnValue;
			try
			{
				if (this.userName != string.Empty && this.userCode != string.Empty && this.expiryText != string.Empty)
				{
					// Parses the text box rather than the expiryText field, so the two must agree.
					// A non-date text throws FormatException, which is handled below. A comparison
					// of zero or more means the session is still valid: an expiry of 10:00 against
					// an online time of 09:59 gives 1.
					int comparison = DateTime.Compare(Convert.ToDateTime(this.expiryTextBox.Text), onlineTime);
					// The name check runs before the expiry test, so a marked name is rejected
					// even with a future expiry. The file is deleted directly rather than through
					// ResetSession, so the buttons are not disabled on this path.
					if (this.userName.Contains(ResourceStrings.LookupString(-139084580)) || this.userName.Contains(ResourceStrings.LookupString(-139084562)))
					{
						if (File.Exists(this.sessionPath))
						{
							File.Delete(this.sessionPath);
						}
						MessageBox.Show(ResourceStrings.LookupString(-139084543));
						result = false;
						returnValue = result;
					}
					else if (comparison >= 0)
					{
						result = true;
						returnValue = result;
					}
					else
					{
						result = false;
						MessageBox.Show(ResourceStrings.LookupString(-139084452));
						// ResetSession disables the start and retry buttons and deletes the
						// session file. The in-memory fields are left as they are.
						this.ResetSession();
						returnValue = result;
					}
				}
				else
				{
					returnValue = result;
				}
			}
			catch (FormatException ex)
			{
				// Only FormatException is caught here. Any other exception from this block, such
				// as one from File.Delete, propagates to the caller.
				result = false;
				Diagnostics.Log.Error(ResourceStrings.LookupString(-139084423) + ex.Message);
				MessageBox.Show(ResourceStrings.LookupString(-139084398), ResourceStrings.LookupString(-139084297), MessageBoxButtons.OK, MessageBoxIcon.Hand);
				returnValue = result;
			}
			return returnValue;
		}

		/// <summary>
		/// Restores the session fields from the User object serialized at sessionPath. A match on
		/// either machine-code scheme copies the user's fields and writes the expiry into
		/// expiryTextBox. A missing file or no match calls ResetSession. Any exception, including a
		/// failed deserialization or cast, is only logged, and the fields keep their previous
		/// values.
		/// </summary>
		private void LoadSession()
		{
			try
			{
				IFormatter formatter = new BinaryFormatter();
				if (File.Exists(this.sessionPath))
				{
					Stream stream = new FileStream(this.sessionPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
					// The cast requires the file to hold a User. Any other type throws
					// InvalidCastException, which reaches the outer handler.
					this.currentUser = (User)formatter.Deserialize(stream);
					// MachineCode is read right after this call, so the current scheme must be
					// computed before the comparison.
					this.startupLoader.ComputeMachineCode();
					if (this.startupLoader.MachineCode == this.currentUser.GetCode())
					{
						this.userCode = this.currentUser.GetCode();
						this.userName = this.currentUser.GetUserName();
						// The expiry is stored as formatted text. IsSessionValid and
						// UpdateExpiryStatus later parse it back with Convert.ToDateTime, so this
						// format must stay parseable. The same format string is used for the
						// record timestamps in SaveSelectedRecords.
						this.expiryText = this.currentUser.GetQueryTime().ToString(ResourceStrings.LookupString(-139092459));
						this.userStartTime = this.currentUser.GetStartTime();
						this.machineCode = this.currentUser.GetMachineCode();
						this.useCount = this.currentUser.GetCount();
						this.vipLevel = this.currentUser.GetVip();
						this.expiryTextBox.Text = this.expiryText;
						stream.Close();
					}
					else
					{
						// This overwrites startupLoader.MachineCode with the legacy value, so
						// after a fallback the loader holds the legacy code rather than the
						// current one.
						this.startupLoader.ComputeLegacyMachineCode();
						if (this.startupLoader.MachineCode == this.currentUser.GetCode())
						{
							this.userCode = this.currentUser.GetCode();
							this.userName = this.currentUser.GetUserName();
							this.expiryText = this.currentUser.GetQueryTime().ToString(ResourceStrings.LookupString(-139092459));
							this.userStartTime = this.currentUser.GetStartTime();
							this.machineCode = this.currentUser.GetMachineCode();
							this.useCount = this.currentUser.GetCount();
							this.vipLevel = this.currentUser.GetVip();
							this.expiryTextBox.Text = this.expiryText;
						}
						else
						{
							// Neither scheme matched, so the stored session is discarded. The
							// fields already loaded from an earlier call are not cleared.
							this.ResetSession();
						}
						stream.Close();
					}
				}
				else
				{
					this.ResetSession();
				}
			}
			catch (Exception)
			{
				Diagnostics.Log.Error(ResourceStrings.LookupString(-139085302));
			}
		}

		/// <summary>
		/// When configStore exists, this restores controls and option fields from it and backfills
		/// a few missing keys. Otherwise it writes a default set of keys and points the output
		/// directory at the user's Videos folder. In both cases it then applies per-user toggles
		/// from userFilePath if that file exists. Any exception stops the rest of the method,
		/// including the user-file step, and is logged and shown.
		/// </summary>
		internal void LoadSettings()
		{
			try
			{
				if (this.configStore.Exists())
				{
					this.OutputDirectoryBox.Text = this.configStore.Read(ResourceStrings.LookupString(-139092002), ResourceStrings.LookupString(-139085263));
					// int.Parse throws on a missing or non-numeric value, and SelectedIndex throws
					// when the number is outside the combo box's items. Either exception stops all
					// later settings from loading.
					this.extensionComboBox.SelectedIndex = int.Parse(this.configStore.Read(ResourceStrings.LookupString(-139092002), ResourceStrings.LookupString(-139085248)));
					this.modeComboBox.SelectedIndex = int.Parse(this.configStore.Read(ResourceStrings.LookupString(-139092002), ResourceStrings.LookupString(-139085235)));
					this.formatComboBox.SelectedIndex = int.Parse(this.configStore.Read(ResourceStrings.LookupString(-139092002), ResourceStrings.LookupString(-139085224)));
					this.openMode = int.Parse(this.configStore.Read(ResourceStrings.LookupString(-139092002), ResourceStrings.LookupString(-139085208)));
					this.secondOption = int.Parse(this.configStore.Read(ResourceStrings.LookupString(-139092002), ResourceStrings.LookupString(-139085195)));
					this.thirdOption = int.Parse(this.configStore.Read(ResourceStrings.LookupString(-139092002), ResourceStrings.LookupString(-139085181)));
					// These two keys are filled with the shared default value before the int.Parse
					// calls below read them. A config without them therefore still loads, and the
					// default must parse as an integer.
					if (string.IsNullOrWhiteSpace(this.configStore.Read(ResourceStrings.LookupString(-139092002), ResourceStrings.LookupString(-139085168))))
					{
						this.configStore.Write(ResourceStrings.LookupString(-139092002), ResourceStrings.LookupString(-139085168), ResourceStrings.LookupString(-139098025));
					}
					if (string.IsNullOrWhiteSpace(this.configStore.Read(ResourceStrings.LookupString(-139092002), ResourceStrings.LookupString(-139085154))))
					{
						this.configStore.Write(ResourceStrings.LookupString(-139092002), ResourceStrings.LookupString(-139085154), ResourceStrings.LookupString(-139098025));
					}
					this.fourthOption = int.Parse(this.configStore.Read(ResourceStrings.LookupString(-139092002), ResourceStrings.LookupString(-139085168)));
					this.connectionState = int.Parse(this.configStore.Read(ResourceStrings.LookupString(-139092002), ResourceStrings.LookupString(-139085154)));
					string showMessagesValue = this.configStore.Read(ResourceStrings.LookupString(-139092002), ResourceStrings.LookupString(-139085137));
					// This item is checked when the stored value equals the shared marker value,
					// the same test used for showMessagesMenuItem just below.
					this.extraOptionMenuItem.Checked = this.configStore.Read(ResourceStrings.LookupString(-139092002), ResourceStrings.LookupString(-139085123)).Equals(ResourceStrings.LookupString(-139098025));
					if (showMessagesValue == ResourceStrings.LookupString(-139098025))
					{
						this.showMessagesMenuItem.Checked = true;
					}
					else
					{
						this.showMessagesMenuItem.Checked = false;
					}
					string modeValue = this.configStore.Read(ResourceStrings.LookupString(-139092002), ResourceStrings.LookupString(-139085103));
					string secondModeValue = this.configStore.Read(ResourceStrings.LookupString(-139092002), ResourceStrings.LookupString(-139085084));
					string qualityValue = this.configStore.Read(ResourceStrings.LookupString(-139092002), ResourceStrings.LookupString(-139085063));
					// Both reads guard against null or empty. If the value matches neither marker,
					// the high item is checked as a default, so at least one of the two ends up
					// checked.
					this.qualityLowMenuItem.Checked = (!string.IsNullOrEmpty(qualityValue) && qualityValue.Equals(ResourceStrings.LookupString(-139098025)));
					this.qualityHighMenuItem.Checked = (!string.IsNullOrEmpty(qualityValue) && qualityValue.Equals(ResourceStrings.LookupString(-139097519)));
					if (!this.qualityHighMenuItem.Checked && !this.qualityLowMenuItem.Checked)
					{
						this.qualityHighMenuItem.Checked = true;
					}
					// These six items come from a different section, and their test is inverted:
					// each is checked when the stored value differs from the marker value.
					this.fastModeMenuItem.Checked = !this.configStore.Read(ResourceStrings.LookupString(-139085048), ResourceStrings.LookupString(-139085035)).Equals(ResourceStrings.LookupString(-139098025));
					this.highQualityMenuItem.Checked = !this.configStore.Read(ResourceStrings.LookupString(-139085048), ResourceStrings.LookupString(-139085018)).Equals(ResourceStrings.LookupString(-139098025));
					this.stereoMenuItem.Checked = !this.configStore.Read(ResourceStrings.LookupString(-139085048), ResourceStrings.LookupString(-139085001)).Equals(ResourceStrings.LookupString(-139098025));
					this.lowLatencyMenuItem.Checked = !this.configStore.Read(ResourceStrings.LookupString(-139085048), ResourceStrings.LookupString(-139084983)).Equals(ResourceStrings.LookupString(-139098025));
					this.compactModeMenuItem.Checked = !this.configStore.Read(ResourceStrings.LookupString(-139085048), ResourceStrings.LookupString(-139084962)).Equals(ResourceStrings.LookupString(-139098025));
					this.exclusiveModeMenuItem.Checked = !this.configStore.Read(ResourceStrings.LookupString(-139085048), ResourceStrings.LookupString(-139084944)).Equals(ResourceStrings.LookupString(-139098025));
					// The block is entered when either read is non-null, but only modeValue
					// selects a state. A value matching neither marker leaves both items
					// unchanged.
					if (modeValue != null || secondModeValue != null)
					{
						if (modeValue == ResourceStrings.LookupString(-139098025))
						{
							this.modeTwoMenuItem.Checked = false;
							this.confirmOverwriteMenuItem.Checked = true;
						}
						else if (modeValue == ResourceStrings.LookupString(-139097519))
						{
							this.modeTwoMenuItem.Checked = true;
							this.confirmOverwriteMenuItem.Checked = false;
						}
					}
					// Values 0 to 3 check one preset item. Anything else shows a message and
					// checks none. The other preset items are not unchecked here.
					int presetIndex = int.Parse(this.configStore.Read(ResourceStrings.LookupString(-139092002), ResourceStrings.LookupString(-139084926)));
					switch (presetIndex)
					{
					case 0:
						this.presetZeroMenuItem.Checked = true;
						break;
					case 1:
						this.presetOneMenuItem.Checked = true;
						break;
					case 2:
						this.presetTwoMenuItem.Checked = true;
						break;
					case 3:
						this.presetThreeMenuItem.Checked = true;
						break;
					default:
						MessageBox.Show(ResourceStrings.LookupString(-139084911));
						break;
					}
					// openMode 0 selects the internal item, 1 the default item, and any other
					// value the external item. OpenSelectedFile uses the same mapping but does
					// nothing for values other than 0 to 2.
					if (this.openMode == 0)
					{
						this.openInternalMenuItem.Checked = true;
						this.openDefaultMenuItem.Checked = false;
						this.openExternalMenuItem.Checked = false;
					}
					else if (this.openMode == 1)
					{
						this.openDefaultMenuItem.Checked = true;
						this.openInternalMenuItem.Checked = false;
						this.openExternalMenuItem.Checked = false;
					}
					else
					{
						this.openExternalMenuItem.Checked = true;
						this.openDefaultMenuItem.Checked = false;
						this.openInternalMenuItem.Checked = false;
					}
					// When the subfolder key is empty, this creates the output directory plus a
					// looked-up suffix and stores that path. CreateDirectory does not fail if the
					// folder already exists.
					if (string.IsNullOrEmpty(this.configStore.Read(ResourceStrings.LookupString(-139092002), ResourceStrings.LookupString(-139091767))))
					{
						string defaultSubFolder = this.OutputDirectoryBox.Text + ResourceStrings.LookupString(-139084838);
						Directory.CreateDirectory(defaultSubFolder);
						this.configStore.Write(ResourceStrings.LookupString(-139092002), ResourceStrings.LookupString(-139091767), defaultSubFolder);
					}
					// Each missing color key is backfilled with the same value the first-run
					// branch writes: White for the first three keys and Black for the last three.
					if (string.IsNullOrEmpty(this.configStore.Read(ResourceStrings.LookupString(-139091393), ResourceStrings.LookupString(-139093057))))
					{
						this.configStore.Write(ResourceStrings.LookupString(-139091393), ResourceStrings.LookupString(-139093057), Color.White.Name);
					}
					if (string.IsNullOrEmpty(this.configStore.Read(ResourceStrings.LookupString(-139091393), ResourceStrings.LookupString(-139091377))))
					{
						this.configStore.Write(ResourceStrings.LookupString(-139091393), ResourceStrings.LookupString(-139091377), Color.White.Name);
					}
					if (string.IsNullOrEmpty(this.configStore.Read(ResourceStrings.LookupString(-139091393), ResourceStrings.LookupString(-139091116))))
					{
						this.configStore.Write(ResourceStrings.LookupString(-139091393), ResourceStrings.LookupString(-139091116), Color.White.Name);
					}
					if (string.IsNullOrEmpty(this.configStore.Read(ResourceStrings.LookupString(-139091393), ResourceStrings.LookupString(-139091096))))
					{
						this.configStore.Write(ResourceStrings.LookupString(-139091393), ResourceStrings.LookupString(-139091096), Color.Black.Name);
					}
					if (string.IsNullOrEmpty(this.configStore.Read(ResourceStrings.LookupString(-139091393), ResourceStrings.LookupString(-139091074))))
					{
						this.configStore.Write(ResourceStrings.LookupString(-139091393), ResourceStrings.LookupString(-139091074), Color.Black.Name);
					}
					if (string.IsNullOrEmpty(this.configStore.Read(ResourceStrings.LookupString(-139091393), ResourceStrings.LookupString(-139091049))))
					{
						this.configStore.Write(ResourceStrings.LookupString(-139091393), ResourceStrings.LookupString(-139091049), Color.Black.Name);
					}
				}
				else
				{
					// First-run defaults. The output directory text is saved before it is replaced
					// by the Videos path further down, so the stored value is whatever the box
					// held when this branch began.
					this.showMessagesMenuItem.Checked = true;
					this.configStore.Write(ResourceStrings.LookupString(-139092002), ResourceStrings.LookupString(-139085137), ResourceStrings.LookupString(-139098025));
					this.configStore.Write(ResourceStrings.LookupString(-139092002), ResourceStrings.LookupString(-139084926), ResourceStrings.LookupString(-139097519));
					this.configStore.Write(ResourceStrings.LookupString(-139092002), ResourceStrings.LookupString(-139085208), ResourceStrings.LookupString(-139098025));
					this.configStore.Write(ResourceStrings.LookupString(-139092002), ResourceStrings.LookupString(-139085195), ResourceStrings.LookupString(-139098025));
					this.configStore.Write(ResourceStrings.LookupString(-139092002), ResourceStrings.LookupString(-139085181), ResourceStrings.LookupString(-139098025));
					this.configStore.Write(ResourceStrings.LookupString(-139092002), ResourceStrings.LookupString(-139088777), this.OutputDirectoryBox.Text);
					this.configStore.Write(ResourceStrings.LookupString(-139084823), ResourceStrings.LookupString(-139084810), ResourceStrings.LookupString(-139098025));
					this.configStore.Write(ResourceStrings.LookupString(-139084823), ResourceStrings.LookupString(-139085818), ResourceStrings.LookupString(-139085807));
					this.configStore.Write(ResourceStrings.LookupString(-139084823), ResourceStrings.LookupString(-139085797), ResourceStrings.LookupString(-139085785));
					this.configStore.Write(ResourceStrings.LookupString(-139084823), ResourceStrings.LookupString(-139085775), ResourceStrings.LookupString(-139097519));
					this.configStore.Write(ResourceStrings.LookupString(-139084823), ResourceStrings.LookupString(-139085763), ResourceStrings.LookupString(-139097519));
					this.configStore.Write(ResourceStrings.LookupString(-139084823), ResourceStrings.LookupString(-139085748), ResourceStrings.LookupString(-139085731));
					this.configStore.Write(ResourceStrings.LookupString(-139084823), ResourceStrings.LookupString(-139085722), ResourceStrings.LookupString(-139098025));
					this.configStore.Write(ResourceStrings.LookupString(-139091393), ResourceStrings.LookupString(-139093057), Color.White.Name);
					this.configStore.Write(ResourceStrings.LookupString(-139091393), ResourceStrings.LookupString(-139091377), Color.White.Name);
					this.configStore.Write(ResourceStrings.LookupString(-139091393), ResourceStrings.LookupString(-139091116), Color.White.Name);
					this.configStore.Write(ResourceStrings.LookupString(-139091393), ResourceStrings.LookupString(-139091096), Color.Black.Name);
					this.configStore.Write(ResourceStrings.LookupString(-139091393), ResourceStrings.LookupString(-139091074), Color.Black.Name);
					this.configStore.Write(ResourceStrings.LookupString(-139091393), ResourceStrings.LookupString(-139091049), Color.Black.Name);
					this.configStore.Write(ResourceStrings.LookupString(-139088419), ResourceStrings.LookupString(-139088407), ResourceStrings.LookupString(-139098025));
					string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.MyVideos);
					// The combo boxes are reset only when the Videos folder path resolves.
					// Otherwise they keep their designer state.
					if (!string.IsNullOrEmpty(folderPath))
					{
						this.OutputDirectoryBox.Text = folderPath;
						this.extensionComboBox.SelectedIndex = 0;
						this.modeComboBox.SelectedIndex = 0;
						this.formatComboBox.SelectedIndex = 0;
					}
				}
				// The user file is read whether or not the config existed, as long as no earlier
				// step threw.
				IFormatter formatter = new BinaryFormatter();
				if (File.Exists(this.userFilePath))
				{
					Stream stream = new FileStream(this.userFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
					User user = (User)formatter.Deserialize(stream);
					stream.Close();
					// Only formatId, points and these toggles are applied. The path and the other
					// flags that SaveUserData writes are not read back here.
					this.formatId = user.GetGeshiId();
					this.points = user.GetPoints();
					this.autoNameMenuItem.Checked = user.GetAutoName1();
					this.keepNamesMenuItem.Checked = user.GetAutoName2();
					this.keepTimestampMenuItem.Checked = user.GetEffectiveLocalAutoName2();
					this.appendNameMenuItem.Checked = user.GetHouzuiUrl();
					this.timestampMenuItem.Checked = user.GetHouzuiTime();
					this.autoDownloadMenuItem.Checked = user.GetToolItemAutoDown();
					this.skipExistingMenuItem.Checked = user.GetToolFileNameExsiTx();
				}
			}
			catch (Exception ex)
			{
				Diagnostics.Log.Error(ResourceStrings.LookupString(-139085707) + ex);
				MessageBox.Show(ResourceStrings.LookupString(-139085682) + ex.Message);
			}
		}

		/// <summary>
		/// Persists only the output directory and two combo indexes under the section LoadSettings
		/// reads first. formatComboBox and the numeric option fields are not written by this
		/// method.
		/// </summary>
		private void SaveSettings()
		{
			this.configStore.Write(ResourceStrings.LookupString(-139092002), ResourceStrings.LookupString(-139085263), this.OutputDirectoryBox.Text);
			this.configStore.Write(ResourceStrings.LookupString(-139092002), ResourceStrings.LookupString(-139085248), this.extensionComboBox.SelectedIndex.ToString());
			this.configStore.Write(ResourceStrings.LookupString(-139092002), ResourceStrings.LookupString(-139085235), this.modeComboBox.SelectedIndex.ToString());
		}

		/// <summary>
		/// Builds a fresh User from the form's current toggles and output path, then replaces
		/// userFilePath entirely via FileMode.Create. Values that LoadSettings reads through
		/// GetGeshiId and GetPoints are not set here, so the written file holds whatever a new User
		/// carries for them.
		/// </summary>
		internal void SaveUserData()
		{
			User user = new User();
			user.SetPath(this.OutputDirectoryBox.Text);
			user.SetAutoName1(this.autoNameMenuItem.Checked);
			user.SetAutoName2(this.keepNamesMenuItem.Checked);
			user.SetEffectiveLocalAutoName2(this.keepTimestampMenuItem.Checked);
			user.SetHouzuiUrl(this.appendNameMenuItem.Checked);
			user.SetHouzuiTime(this.timestampMenuItem.Checked);
			user.SetDataFlag(this.dataFlagMenuItem.Checked);
			user.SetToolItemAutoDown(this.autoDownloadMenuItem.Checked);
			user.SetCheckDownDoneTx(this.checkDoneMenuItem.Checked);
			user.SetToolFileNameExsiTx(this.skipExistingMenuItem.Checked);
			Stream stream = new FileStream(this.userFilePath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
			new BinaryFormatter().Serialize(stream, user);
			stream.Close();
		}

		/// <summary>
		/// Disables the two action buttons before the file delete. If the delete fails, the buttons
		/// stay disabled and the error is logged and shown.
		/// </summary>
		private void ResetSession()
		{
			try
			{
				this.retryButton.Enabled = false;
				this.startButton.Enabled = false;
				if (File.Exists(this.sessionPath))
				{
					File.Delete(this.sessionPath);
				}
			}
			catch (Exception ex)
			{
				Diagnostics.Log.Error(ex.Message);
				MessageBox.Show(ResourceStrings.LookupString(-139085659) + ex.Message);
			}
		}

		/// <summary>
		/// Returns whether the machine reports an internet connection. It also starts statusTimer
		/// while the result is false and stops it otherwise.
		/// </summary>
		internal bool PingHost()
		{
			bool result = true;
			try
			{
				int connectionFlags = 0;
				// The API fills connectionFlags. Bits 1 and 2 only choose which message is logged.
				// A connected state with neither bit set still leaves result true.
				if (!this.InternetGetConnectedState(ref connectionFlags, 0))
				{
					Diagnostics.Log.Warn(ResourceStrings.LookupString(-139085642));
					result = false;
				}
				else if ((connectionFlags & 1) != 0)
				{
					Diagnostics.Log.Info(ResourceStrings.LookupString(-139085619));
					result = true;
				}
				else if ((connectionFlags & 2) != 0)
				{
					Diagnostics.Log.Info(ResourceStrings.LookupString(-139085582));
					result = true;
				}
				this.pingOptions.DontFragment = true;
				string payloadText = string.Empty;
				byte[] payload = Encoding.UTF8.GetBytes(payloadText);
				// Sends an empty payload to pingHost with a 120 ms timeout. The reply status is
				// discarded, so only an exception thrown by Send turns the result false.
				this.pinger.Send(this.pingHost, 120, payload, this.pingOptions).Status.ToString();
			}
			catch (Exception ex)
			{
				Diagnostics.Log.Error(ex.Message);
				result = false;
			}
			finally
			{
				// Runs after both the normal path and the catch, so the timer state always matches
				// the value returned.
				if (!result)
				{
					this.statusTimer.Start();
				}
				else
				{
					this.statusTimer.Stop();
				}
			}
			return result;
		}

		/// <summary>
		/// Returns the time reported by timeServiceUrl, or DateTime.Now when the response is empty
		/// or anything fails. The expiry checks therefore fall back to the local clock when
		/// offline.
		/// </summary>
		private DateTime GetOnlineTime()
		{
			DateTime result;
			try
			{
				string response = this.FetchUrl(this.timeServiceUrl);
				DateTime onlineTime = DateTime.Now;
				if (!string.IsNullOrEmpty(response))
				{
					JObject jobject = JObject.Parse(response);
					// Reads a Unix timestamp in milliseconds from a nested key. A missing key or a
					// non-numeric value throws, and the method falls back to DateTime.Now.
					long milliseconds = (long)jobject[ResourceStrings.LookupString(-139096160)][ResourceStrings.LookupString(-139085551)];
					// The value is discarded, but the lookup still requires the key. If it is
					// absent, the null access throws and the method falls back to DateTime.Now.
					jobject[ResourceStrings.LookupString(-139085543)].ToString();
					// The epoch is shifted to local time before the milliseconds are added. For
					// example, 86,400,000 ms gives 1970-01-02 00:00 UTC expressed in local time.
					onlineTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1)).AddMilliseconds((double)milliseconds);
				}
				result = onlineTime;
			}
			catch (Exception ex)
			{
				Diagnostics.Log.Error(ex);
				result = DateTime.Now;
			}
			return result;
		}

		/// <summary>
		/// Performs a blocking web request and returns the whole response body decoded as UTF-8.
		/// Network errors and error status codes, which surface as WebException, return an empty
		/// string that GetOnlineTime treats as no data.
		/// </summary>
		private string FetchUrl(string url)
		{
			string result;
			try
			{
				HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
				request.Method = ResourceStrings.LookupString(-139094900);
				request.ContentType = ResourceStrings.LookupString(-139085533);
				request.UserAgent = ResourceStrings.LookupString(-139085503);
				result = new StreamReader(request.GetResponse().GetResponseStream(), Encoding.UTF8).ReadToEnd();
			}
			catch (Exception ex)
			{
				Diagnostics.Log.Error(ResourceStrings.LookupString(-139085385) + ex.Message);
				result = string.Empty;
			}
			return result;
		}

		/// <summary>
		/// Event handler that re-evaluates the expiry through UpdateExpiryStatus.
		/// </summary>
		private void OnCheckExpiry(object obj, EventArgs ars)
		{
			this.UpdateExpiryStatus();
		}

		/// <summary>
		/// Sets expiryLevel to 2 for a marker text, a past date or any exception. It sets 0 for 0
		/// to 399 whole days left and 1 for 400 or more. An expired date also shows a message and
		/// resets the session. Three or fewer days left sets the near-expiry notice.
		/// </summary>
		private void UpdateExpiryStatus()
		{
			try
			{
				DateTime onlineTime = GetOnlineTime();
				// Expiry text containing the looked-up marker is not parsed at all and counts as
				// level 2.
				if (!this.expiryTextBox.Text.Contains(ResourceStrings.LookupString(-139095392)))
				{
					DateTime expiryDate = Convert.ToDateTime(this.expiryTextBox.Text);
					bool isExpired = DateTime.Compare(expiryDate, onlineTime) < 0;
					if (isExpired)
					{
						this.statusText = ResourceStrings.LookupString(-139085356);
						MessageBox.Show(ResourceStrings.LookupString(-139085343));
						this.expiryNotice = ResourceStrings.LookupString(-139085324);
						// The reset does not return early, so the day count below still runs and
						// can overwrite expiryNotice and expiryLevel.
						this.ResetSession();
					}
					// The cast truncates toward zero. An expiry 2.5 days ahead gives 2, which sets
					// the near-expiry notice with level 0. An expiry 10 hours past gives -0.42,
					// which becomes 0: the expired message and reset above still run, but the
					// notice becomes the near-expiry one and the level ends as 0.
					int daysLeft = (int)(expiryDate - onlineTime).TotalDays;
					bool expiresSoon = daysLeft <= 3 && daysLeft >= 0;
					if (expiresSoon)
					{
						this.expiryNotice = ResourceStrings.LookupString(-139082155);
					}
					bool isNegative = daysLeft < 0;
					if (isNegative)
					{
						this.expiryLevel = 2;
					}
					else
					{
						bool withinRange = daysLeft < 400;
						if (withinRange)
						{
							this.expiryLevel = 0;
						}
						else
						{
							this.expiryLevel = 1;
						}
					}
				}
				else
				{
					this.expiryLevel = 2;
				}
			}
			catch (Exception ex)
			{
				this.expiryLevel = 2;
				Diagnostics.Log.Error(ResourceStrings.LookupString(-139082056) + ex.Message);
				// A non-date expiry text shows the same dialog that IsSessionValid uses. Other
				// failures show a generic message with the exception text.
				bool isFormatError = ex.GetType() == typeof(FormatException);
				if (isFormatError)
				{
					MessageBox.Show(ResourceStrings.LookupString(-139084398), ResourceStrings.LookupString(-139084297), MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
				else
				{
					MessageBox.Show(ResourceStrings.LookupString(-139082035) + ex.Message);
				}
			}
		}

		/// <summary>
		/// Acts only when autoDownload is checked and the clipboard text starts with a looked-up
		/// prefix. It then checks that a naming option is set and an output directory is present.
		/// It fills the source box and optional title and extra fields from the text, starts the
		/// analysis, clears the clipboard and starts analysisTimer. Any exception, such as text too
		/// short for the fixed offsets, is only logged, and the clipboard is then left uncleared.
		/// </summary>
		private void OnClipboardPaste(object obj, EventArgs eArgs)
		{
			// Cleared first so a paste without detail markers never reuses the title or extra text
			// from an earlier paste.
			this.clipboardTitle = string.Empty;
			this.clipboardExtra = string.Empty;
			try
			{
				string clipboardText = Clipboard.GetText();
				bool isDownloadLink = this.autoDownloadMenuItem.Checked && !string.IsNullOrEmpty(clipboardText) && clipboardText.StartsWith(ResourceStrings.LookupString(-139082010));
				if (isDownloadLink)
				{
					// With no naming option checked, autoName is turned on automatically. The next
					// check repeats the test after that change.
					bool noNamingOption = !this.autoNameMenuItem.Checked && !this.keepTimestampMenuItem.Checked && !this.keepNamesMenuItem.Checked;
					if (noNamingOption)
					{
						this.autoNameMenuItem.Checked = true;
					}
					bool stillNoNamingOption = !this.autoNameMenuItem.Checked && !this.keepNamesMenuItem.Checked && !this.keepTimestampMenuItem.Checked;
					if (stillNoNamingOption)
					{
						Clipboard.Clear();
						MessageBox.Show(ResourceStrings.LookupString(-139081993));
					}
					else
					{
						bool noOutputDirectory = this.OutputDirectoryBox.Text == string.Empty;
						if (noOutputDirectory)
						{
							Clipboard.Clear();
							MessageBox.Show(ResourceStrings.LookupString(-139081938), ResourceStrings.LookupString(-139097598), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
						}
						else
						{
							string[] lines = new string[]
							{
								string.Empty,
								string.Empty
							};
							// Detailed text must contain both markers and at least one newline.
							// Without a newline, lines has one element and reading lines[1]
							// throws.
							bool hasDetails = clipboardText.Contains(ResourceStrings.LookupString(-139087703)) && clipboardText.Contains(ResourceStrings.LookupString(-139081907));
							if (hasDetails)
							{
								lines = clipboardText.Split(new char[]
								{
									'\n'
								});
								// Scans the '|'-separated fields of the second line and keeps only
								// the first field containing either looked-up marker, with one
								// marker removed and the field wrapped.
								string[] parts = lines[1].Split(new char[]
								{
									'|'
								});
								int i = 0;
								while (i < parts.Length)
								{
									string part = parts[i];
									bool isMatch = part.Contains(ResourceStrings.LookupString(-139091636)) || part.Contains(ResourceStrings.LookupString(-139091619));
									if (isMatch)
									{
										this.clipboardExtra = ResourceStrings.LookupString(-139091602) + part.Replace(ResourceStrings.LookupString(-139081907), string.Empty) + ResourceStrings.LookupString(-139091581);
										break;
									}
									i++;
								}
								// The first 13 characters of the second line are dropped and each
								// '|' becomes a space. A second line shorter than 13 characters
								// throws here.
								this.clipboardTitle = lines[1].Substring(13).Replace('|', ' ');
								this.clipboardTitle = ResourceStrings.LookupString(-139081887) + this.clipboardTitle + ResourceStrings.LookupString(-139091581);
							}
							this.sourceTextBox.Text = string.Empty;
							// Without details, the whole text from index 10 is used. With details,
							// the first line from index 10 replaces it when that line is longer
							// than 5 characters. A first line of 6 to 9 characters throws.
							this.sourceTextBox.Text = clipboardText.Substring(10);
							bool hasFirstLine = lines[0].Length > 5;
							if (hasFirstLine)
							{
								this.sourceTextBox.Text = lines[0].Substring(10);
							}
							// The clipboard is cleared only after the analysis starts.
							this.StartAnalysis(1, string.Empty, 0);
							Clipboard.Clear();
							this.analysisTimer.Start();
						}
					}
				}
			}
			catch (Exception ex)
			{
				Diagnostics.Log.Error(ResourceStrings.LookupString(-139081869) + ex);
			}
		}

		/// <summary>
		/// Opens the selected row's file according to openMode. Mode 0 runs it in playerPath
		/// through RunProcess, and mode 1 hands it to the shell. Mode 2 requires versionCode of at
		/// least 8 and an existing external player, then copies the path to the clipboard and
		/// starts that player without arguments. Other modes do nothing.
		/// </summary>
		private void OpenSelectedFile()
		{
			try
			{
				string filePath = this.GetSelectedFilePath();
				// The first comparison uses the value GetSelectedFilePath returns when no row is
				// selected. The blank test covers an unresolved path.
				bool noFile = filePath == ResourceStrings.LookupString(-139098025) || string.IsNullOrWhiteSpace(filePath);
				if (!noFile)
				{
					bool useInternalPlayer = this.openMode == 0;
					if (useInternalPlayer)
					{
						this.RunProcess(filePath, 1);
					}
					else
					{
						bool useDefaultApp = this.openMode == 1;
						if (useDefaultApp)
						{
							Process.Start(filePath);
						}
						else
						{
							bool useExternalPlayer = this.openMode == 2;
							if (useExternalPlayer)
							{
								bool versionTooLow = this.versionCode < 8;
								if (versionTooLow)
								{
									MessageBox.Show(ResourceStrings.LookupString(-139081800), ResourceStrings.LookupString(-139082749), MessageBoxButtons.OK, MessageBoxIcon.Hand);
								}
								else
								{
									string externalPlayerPath = ResourceStrings.LookupString(-139082732);
									bool playerMissing = !File.Exists(externalPlayerPath);
									if (playerMissing)
									{
										MessageBox.Show(ResourceStrings.LookupString(-139082709), ResourceStrings.LookupString(-139082656), MessageBoxButtons.OK, MessageBoxIcon.Hand);
									}
									else
									{
										// The path is passed to the external player only through
										// the clipboard, so it is set before the player starts.
										Clipboard.SetText(filePath);
										Process.Start(externalPlayerPath);
									}
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				Diagnostics.Log.Error(ResourceStrings.LookupString(-139082637) + ex.Message + ResourceStrings.LookupString(-139082616));
				MessageBox.Show(ResourceStrings.LookupString(-139082608), ResourceStrings.LookupString(-139097598), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
		}

		/// <summary>
		/// Resolves the file for the first selected row using columns 8 (folder), 1 (file name), 5
		/// (new name), 4 (status) and 7 (title). A completed status returns the original path
		/// without checking that it exists. One of two other statuses tries the original, titled
		/// and renamed paths in that order and returns the first that exists. Any other status
		/// returns an empty string.
		/// </summary>
		private string GetSelectedFilePath()
		{
			this.selectedFilePath = string.Empty;
			bool nothingSelected = this.itemsListView.SelectedItems.Count <= 0;
			string result;
			if (nothingSelected)
			{
				MessageBox.Show(ResourceStrings.LookupString(-139082519), ResourceStrings.LookupString(-139097598), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				result = ResourceStrings.LookupString(-139098025);
			}
			else
			{
				string filePath = string.Empty;
				try
				{
					string folder = this.itemsListView.SelectedItems[0].SubItems[8].Text + ResourceStrings.LookupString(-139090392);
					string originalPath = folder + this.itemsListView.SelectedItems[0].SubItems[1].Text;
					// The renamed path is the folder plus column 5 plus the suffix of the original
					// path taken from the last occurrence of the looked-up separator, separator
					// included. With no separator, nothing is appended.
					string renamedPath = folder + this.itemsListView.SelectedItems[0].SubItems[5].Text + (originalPath.Contains(ResourceStrings.LookupString(-139098983)) ? originalPath.Substring(originalPath.LastIndexOf(ResourceStrings.LookupString(-139098983))) : string.Empty);
					bool isCompleted = this.itemsListView.SelectedItems[0].SubItems[4].Text.Contains(ResourceStrings.LookupString(-139092192));
					if (isCompleted)
					{
						filePath = originalPath;
					}
					else
					{
						bool isPartial = this.itemsListView.SelectedItems[0].SubItems[4].Text.Contains(ResourceStrings.LookupString(-139082472)) || this.itemsListView.SelectedItems[0].SubItems[4].Text.Contains(ResourceStrings.LookupString(-139091002));
						if (isPartial)
						{
							// Stays empty when column 5 is empty or the original path has no
							// separator. File.Exists returns false for an empty path, so the
							// search then moves on to the renamed path.
							string titledPath = string.Empty;
							bool hasName = this.itemsListView.SelectedItems[0].SubItems[5].Text != string.Empty;
							if (hasName)
							{
								string title = this.itemsListView.SelectedItems[0].SubItems[7].Text;
								string namedBase = folder + this.itemsListView.SelectedItems[0].SubItems[5].Text;
								// The title is cleaned before use: two looked-up substrings are
								// removed and spaces become hyphens.
								title = title.Replace(ResourceStrings.LookupString(-139087756), string.Empty);
								title = title.Replace(' ', '-');
								title = title.Replace(ResourceStrings.LookupString(-139094130), string.Empty);
								bool hasExtension = originalPath.Contains(ResourceStrings.LookupString(-139098983));
								if (hasExtension)
								{
									titledPath = namedBase + ResourceStrings.LookupString(-139089904) + title + originalPath.Substring(originalPath.LastIndexOf(ResourceStrings.LookupString(-139098983)));
								}
							}
							bool originalExists = File.Exists(originalPath);
							if (originalExists)
							{
								filePath = originalPath;
							}
							else
							{
								bool titledExists = File.Exists(titledPath);
								if (titledExists)
								{
									filePath = titledPath;
								}
								else
								{
									bool renamedExists = File.Exists(renamedPath);
									if (renamedExists)
									{
										filePath = renamedPath;
									}
								}
							}
						}
					}
					result = filePath;
				}
				catch (Exception ex)
				{
					Diagnostics.Log.Error(ResourceStrings.LookupString(-139082637) + ex.Message);
					result = string.Empty;
				}
			}
			return result;
		}

		/// <summary>
		/// Starts playerPath on filePath, quoted with a looked-up delimiter, with no window and
		/// with all three streams redirected. It then returns without waiting. mode 2 appends a
		/// filter built from the search box. OpenSelectedFile passes mode 1, which skips the
		/// filter.
		/// </summary>
		private void RunProcess(string filePath, int mode)
		{
			bool missingPath = string.IsNullOrEmpty(filePath);
			if (missingPath)
			{
				MessageBox.Show(ResourceStrings.LookupString(-139082461), ResourceStrings.LookupString(-139093461), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
			else
			{
				try
				{
					string searchArgument = string.Empty;
					string filterArgument = string.Empty;
					// The search text counts only when it is non-blank and does not contain the
					// looked-up placeholder marker. Each '|' in it becomes a space.
					bool hasSearch = !this.searchTextBox.Text.Contains(ResourceStrings.LookupString(-139091659)) && !string.IsNullOrEmpty(this.searchTextBox.Text.Trim());
					if (hasSearch)
					{
						searchArgument = ResourceStrings.LookupString(-139091644) + this.searchTextBox.Text.Trim().Replace('|', ' ') + ResourceStrings.LookupString(-139091644);
					}
					string arguments = this.BuildCommandArguments();
					bool useFilter = !string.IsNullOrEmpty(searchArgument) && mode == 2;
					if (useFilter)
					{
						filterArgument = ResourceStrings.LookupString(-139091572) + searchArgument;
						// In filter mode the arguments are rebuilt from BuildCommandArguments and
						// then extended, so an earlier configStore change is picked up. If
						// BuildCommandArguments fails, it returns an empty string and the player
						// gets only the filter and the path.
						arguments = this.BuildCommandArguments() + filterArgument + ResourceStrings.LookupString(-139096729);
					}
					Process process = new Process
					{
						StartInfo = new ProcessStartInfo
						{
							FileName = this.playerPath,
							Arguments = arguments + ResourceStrings.LookupString(-139091644) + filePath + ResourceStrings.LookupString(-139091644),
							CreateNoWindow = true,
							RedirectStandardOutput = true,
							RedirectStandardInput = true,
							RedirectStandardError = true,
							UseShellExecute = false
						},
						EnableRaisingEvents = true
					};
					process.OutputDataReceived += delegate(object obj, DataReceivedEventArgs damArg)
					{
					};
					// Runs on a background thread as each stderr line arrives, so every matching
					// line can raise its own dialog. The null Data that marks the end of the
					// stream fails both checks and is ignored.
					process.ErrorDataReceived += delegate(object obj, DataReceivedEventArgs derArg)
					{
						bool isFatal = !string.IsNullOrEmpty(derArg.Data) && derArg.Data.Contains(ResourceStrings.LookupString(-139092261));
						if (isFatal)
						{
							MessageBox.Show(ResourceStrings.LookupString(-139092488), ResourceStrings.LookupString(-139093461), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
						}
						else
						{
							bool hasData = !string.IsNullOrEmpty(derArg.Data);
							if (hasData)
							{
								bool isError = derArg.Data.Contains(ResourceStrings.LookupString(-139092381)) || (derArg.Data.Contains(ResourceStrings.LookupString(-139093446)) && !derArg.Data.Contains(ResourceStrings.LookupString(-139093432)));
								if (isError)
								{
									MessageBox.Show(ResourceStrings.LookupString(-139093404), ResourceStrings.LookupString(-139093461), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
								}
							}
						}
					};
					process.Exited += delegate(object obj, EventArgs exArg)
					{
					};
					// Both asynchronous reads must begin after Start. The output handler discards
					// lines, but reading the redirected stream keeps the player from blocking on a
					// full buffer.
					process.Start();
					process.BeginOutputReadLine();
					process.BeginErrorReadLine();
				}
				catch (Exception ex)
				{
					Diagnostics.Log.Error(ex);
					MessageBox.Show(ResourceStrings.LookupString(-139082304) + ex.Message);
				}
			}
		}

		/// <summary>
		/// Builds player arguments from seven integers in one configStore section, the same keys
		/// the first-run branch of LoadSettings writes. sizeMode 0 to 2 picks a fixed prefix.
		/// sizeMode 3 composes width and height: 1280 and 720 give prefix, "1280", separator,
		/// "720", suffix. Any other value leaves the prefix empty. Any missing or non-numeric key
		/// returns an empty string.
		/// </summary>
		private string BuildCommandArguments()
		{
			string arguments = string.Empty;
			string result;
			try
			{
				int sizeMode = int.Parse(this.configStore.Read(ResourceStrings.LookupString(-139084823), ResourceStrings.LookupString(-139084810)));
				int customWidth = int.Parse(this.configStore.Read(ResourceStrings.LookupString(-139084823), ResourceStrings.LookupString(-139085818)));
				int customHeight = int.Parse(this.configStore.Read(ResourceStrings.LookupString(-139084823), ResourceStrings.LookupString(-139085797)));
				int firstSwitch = int.Parse(this.configStore.Read(ResourceStrings.LookupString(-139084823), ResourceStrings.LookupString(-139085775)));
				int secondSwitch = int.Parse(this.configStore.Read(ResourceStrings.LookupString(-139084823), ResourceStrings.LookupString(-139085763)));
				int levelValue = int.Parse(this.configStore.Read(ResourceStrings.LookupString(-139084823), ResourceStrings.LookupString(-139085748)));
				int extraSwitch = int.Parse(this.configStore.Read(ResourceStrings.LookupString(-139084823), ResourceStrings.LookupString(-139085722)));
				switch (sizeMode)
				{
				case 0:
					arguments = ResourceStrings.LookupString(-139082287);
					break;
				case 1:
					arguments = ResourceStrings.LookupString(-139082270);
					break;
				case 2:
					arguments = ResourceStrings.LookupString(-139082255);
					break;
				case 3:
					arguments = ResourceStrings.LookupString(-139082243) + customWidth.ToString() + ResourceStrings.LookupString(-139083256) + customHeight.ToString() + ResourceStrings.LookupString(-139096729);
					break;
				}
				// Each switch adds its flag when its value is 0, while extraSwitch adds its flag
				// only when it is 1. The level part is always appended.
				bool addFirst = firstSwitch == 0;
				if (addFirst)
				{
					arguments += ResourceStrings.LookupString(-139083245);
				}
				bool addSecond = secondSwitch == 0;
				if (addSecond)
				{
					arguments += ResourceStrings.LookupString(-139083233);
				}
				arguments = arguments + ResourceStrings.LookupString(-139083221) + levelValue.ToString() + ResourceStrings.LookupString(-139096729);
				bool addExtra = extraSwitch == 1;
				if (addExtra)
				{
					arguments += ResourceStrings.LookupString(-139083198);
				}
				result = arguments;
			}
			catch (Exception ex)
			{
				Diagnostics.Log.Error(ResourceStrings.LookupString(-139083175) + ex.Message);
				result = string.Empty;
			}
			return result;
		}

		/// <summary>
		/// For each selected row with a non-empty column 5, normalizes the column 9 data and the
		/// name, then runs one database command with the name, the current timestamp and the data.
		/// recordsSaved reflects only the last row processed, because each one overwrites it. Rows
		/// without a name leave it unchanged. An exception stops the loop, and commands already run
		/// stay applied.
		/// </summary>
		private void SaveSelectedRecords()
		{
			try
			{
				bool hasSelection = this.itemsListView.SelectedItems.Count >= 1;
				if (hasSelection)
				{
					foreach (ListViewItem listViewItem in this.itemsListView.SelectedItems)
					{
						string data = listViewItem.SubItems[9].Text;
						data = this.NormalizeRecordText(data);
						bool hasName = !string.IsNullOrEmpty(listViewItem.SubItems[5].Text);
						if (hasName)
						{
							string name = this.NormalizeRecordText(listViewItem.SubItems[5].Text);
							// Uses the same format string that LoadSession uses for the expiry
							// text.
							string timestamp = DateTime.Now.ToString(ResourceStrings.LookupString(-139092459));
							string cmdText = ResourceStrings.LookupString(-139083154) + name + ResourceStrings.LookupString(-139083113) + timestamp + ResourceStrings.LookupString(-139083096) + data + ResourceStrings.LookupString(-139098890);
							bool updated = this.database.ExecuteNonQuery(cmdText, new SQLiteParameter[0]) > 0;
							if (updated)
							{
								this.recordsSaved = true;
							}
							else
							{
								this.recordsSaved = false;
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				Diagnostics.Log.Error(ex);
				MessageBox.Show(ResourceStrings.LookupString(-139083074) + ex.Message);
			}
		}
	}
