/*
 * Serializable record of one user's account and download preferences, kept as private fields
 * behind get/set method pairs that store and return values without checks. Several accessors use
 * other names than their fields: jiqima is read through GetMachineCode, geshi through GetFormat,
 * pt through GetPoints, dqtime through GetQueryTime and uname through GetUserName.
 * GetEffectiveLocalAutoName2 and GetLocalAutoName2 read the same field.
 */
using System;

namespace bdmtool
{
	/// <summary>
	/// Formatters that honour [Serializable] store every private field by name, so renaming or
	/// retyping a field changes what saved copies contain and can stop older data from loading.
	/// </summary>
	[Serializable]
	internal sealed class User
	{
		private string code;

		/// <summary>
		/// geshi, read as the format, and geshiID are separate fields; setting one never updates
		/// the other.
		/// </summary>
		private string geshi;

		private int pt;

		private string path;

		private bool autoName1;

		private bool autoName2;

		/// <summary>
		/// localautoName2 is independent of autoName2, and both accessor pairs with LocalAutoName2
		/// in their names touch only this field.
		/// </summary>
		private bool localautoName2;

		private bool houzui_url;

		private bool houzui_time;

		private bool dataFlag;

		private string uname;

		private string keycode;

		private string jiqima;

		/// <summary>
		/// DateTime fields start at DateTime.MinValue until set, so code reading dqtime, start_Time
		/// or checkTime should expect that value on a fresh instance.
		/// </summary>
		private DateTime dqtime;

		private int count;

		private int vip;

		private bool dataDel;

		private DateTime start_Time;

		private bool checkUser;

		private DateTime checkTime;

		/// <summary>
		/// Holds '\0' until SetBlStatus is called.
		/// </summary>
		private char bl_status;

		private string ffmpegPath;

		private int geshiID;

		private bool check_downDoneTX;

		private bool toolItem_AutoDown;

		private bool toolFileNameExsiTX;

		private string usermsg;

		/// <summary>
		/// Leaves every field at its type default: strings null, numbers zero, flags false.
		/// </summary>
		public User()
		{
		}

		public bool GetDataFlag()
		{
			return dataFlag;
		}

		public void SetDataFlag(bool value)
		{
			dataFlag = value;
		}

		internal bool GetDataDel()
		{
			return dataDel;
		}

		internal void SetDataDel(bool value)
		{
			dataDel = value;
		}

		internal int GetVip()
		{
			return vip;
		}

		internal void SetVip(int value)
		{
			vip = value;
		}

		internal int GetCount()
		{
			return count;
		}

		internal void SetCount(int value)
		{
			count = value;
		}

		internal DateTime GetQueryTime()
		{
			return dqtime;
		}

		internal void SetQueryTime(DateTime value)
		{
			dqtime = value;
		}

		/// <summary>
		/// The machine code is not checked; any string, including null, is stored as given.
		/// </summary>
		internal string GetMachineCode()
		{
			return jiqima;
		}

		internal void SetMachineCode(string value)
		{
			jiqima = value;
		}

		internal string GetKeyCode()
		{
			return keycode;
		}

		internal void SetKeyCode(string value)
		{
			keycode = value;
		}

		internal string GetUserName()
		{
			return uname;
		}

		internal void SetUserName(string value)
		{
			uname = value;
		}

		internal string GetCode()
		{
			return code;
		}

		internal void SetCode(string value)
		{
			code = value;
		}

		internal string GetFormat()
		{
			return geshi;
		}

		internal void SetFormat(string value)
		{
			geshi = value;
		}

		internal int GetPoints()
		{
			return pt;
		}

		internal void SetPoints(int value)
		{
			pt = value;
		}

		internal string GetPath()
		{
			return path;
		}

		internal void SetPath(string value)
		{
			path = value;
		}

		internal bool GetAutoName1()
		{
			return autoName1;
		}

		internal void SetAutoName1(bool value)
		{
			autoName1 = value;
		}

		internal DateTime GetStartTime()
		{
			return start_Time;
		}

		internal void SetStartTime(DateTime value)
		{
			start_Time = value;
		}

		internal bool GetCheckUser()
		{
			return checkUser;
		}

		internal void SetCheckUser(bool value)
		{
			checkUser = value;
		}

		internal DateTime GetCheckTime()
		{
			return checkTime;
		}

		internal void SetCheckTime(DateTime value)
		{
			checkTime = value;
		}

		internal char GetBlStatus()
		{
			return bl_status;
		}

		internal void SetBlStatus(char value)
		{
			bl_status = value;
		}

		internal string GetFfmpegPath()
		{
			return ffmpegPath;
		}

		internal void SetFfmpegPath(string value)
		{
			ffmpegPath = value;
		}

		internal int GetGeshiId()
		{
			return geshiID;
		}

		internal void SetGeshiId(int value)
		{
			geshiID = value;
		}

		internal bool GetCheckDownDoneTx()
		{
			return check_downDoneTX;
		}

		internal void SetCheckDownDoneTx(bool value)
		{
			check_downDoneTX = value;
		}

		internal bool GetToolItemAutoDown()
		{
			return toolItem_AutoDown;
		}

		internal void SetToolItemAutoDown(bool value)
		{
			toolItem_AutoDown = value;
		}

		internal bool GetToolFileNameExsiTx()
		{
			return toolFileNameExsiTX;
		}

		internal void SetToolFileNameExsiTx(bool value)
		{
			toolFileNameExsiTX = value;
		}

		internal string GetUserMsg()
		{
			return usermsg;
		}

		internal void SetUserMsg(string value)
		{
			usermsg = value;
		}

		internal bool GetAutoName2()
		{
			return autoName2;
		}

		internal void SetAutoName2(bool value)
		{
			autoName2 = value;
		}

		/// <summary>
		/// Delegates to GetLocalAutoName2 rather than reading the field, so both getters stay in
		/// step if that one changes.
		/// </summary>
		internal bool GetEffectiveLocalAutoName2()
		{
			return GetLocalAutoName2();
		}

		/// <summary>
		/// Same routing as the getter: writes go through SetLocalAutoName2.
		/// </summary>
		internal void SetEffectiveLocalAutoName2(bool value)
		{
			SetLocalAutoName2(value);
		}

		internal bool GetHouzuiUrl()
		{
			return houzui_url;
		}

		internal void SetHouzuiUrl(bool value)
		{
			houzui_url = value;
		}

		internal bool GetHouzuiTime()
		{
			return houzui_time;
		}

		internal void SetHouzuiTime(bool value)
		{
			houzui_time = value;
		}

		internal bool GetLocalAutoName2()
		{
			return localautoName2;
		}

		internal void SetLocalAutoName2(bool value)
		{
			localautoName2 = value;
		}
	}
}
