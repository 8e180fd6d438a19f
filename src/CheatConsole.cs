/*
 * Runs a single in-game cheat console that collects Unity log messages and exposes public static
 * methods as typed commands. The first instance to wake becomes the static instance, subscribes to
 * Unity's log stream and uses reflection to register every public static method tagged with
 * ConsoleGuiPriority. Each registered entry runs through FindAndRunCommandWithStringParams, which
 * looks up a method by its first word and passes the remaining text as one string. UI listeners
 * learn of new logs, commands and open or hidden changes through the LANVANIAEvent fields. The
 * IsOpen setter calls into instance without a null check, so Awake must have run before it
 * changes.
 */
using System;
using System.Reflection;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;

public class CheatConsole : MonoBehaviour
{
	static private bool _isOpen;
	/// <summary>
	/// Static, so the log history is shared by every console. AppendLog keeps it small.
	/// </summary>
	static private Queue<LogInfo> _logs = new Queue<LogInfo> ();

	public readonly LANVANIAEvent<LogInfo> LogAddedEvent = new LANVANIAEvent<LogInfo> ();
	public readonly LANVANIAEvent<CheatCommandInfo> CheatCommandAddedEvent = new LANVANIAEvent<CheatCommandInfo> ();
	public readonly LANVANIAEvent<bool> ConsoleOpenedEvent = new LANVANIAEvent<bool> ();
	public readonly LANVANIAEvent<bool> ConsoleHiddenEvent = new LANVANIAEvent<bool> ();

	public static CheatConsole instance;
	private static bool _isHidden;
	private List<CheatCommandInfo> _cheats = new List<CheatCommandInfo> ();

	/// <summary>
	/// AppendLog trims while Count is greater than this and then enqueues, so the queue holds up to
	/// MaxLogCount + 1 entries. With 1, it holds at most two.
	/// </summary>
	public static int MaxLogCount = 1;
	public static bool IsOpen {
		get {
			return _isOpen;
		}

		set {
			// Events fire only on a real change, so setting the same value again raises nothing.
			if (_isOpen != value) {
				_isOpen = value;
				instance.ConsoleOpenedOrClosed(value);
				instance.ConsoleOpenedEvent.Invoke(value);
			}
		}
	}
	public static bool IsHidden {
		get {
			return _isHidden;
		}
		set
		{
			if (_isHidden != value) {
				_isHidden = value;
				// Unlike IsOpen, the hidden flag is still stored when no console exists yet.
				if(instance != null)
					instance.ConsoleHiddenEvent.Invoke(value);
			}
		}
	}

	public static IEnumerable<LogInfo> Logs {
		get {
			return _logs;
		}
	}
	public List<CheatCommandInfo> Cheats {
		get {
			return _cheats;
		}
	}

	protected static void Close ()
	{
		IsOpen = false;
	}

	//-------------------UNITY METHODS-------------------
	private void Awake ()
	{
		// The first console wins. Later ones disable themselves and never hook the log stream or
		// register commands.
		if (instance == null) {
			instance = this;
			Application.logMessageReceived += onUnityLog;
			// Commands are registered only here, so a CheatCommandAddedEvent listener added after
			// Awake misses them and must read Cheats instead.
			SortMethodsByAttributePriority();
		}
		else {
			this.enabled = false;
		}
	}

	protected virtual void Start ()
	{
	}

	// Events
	public virtual void ConsoleOpenedOrClosed(bool isOpen){
	}

	//--------------EXECUTION METHODS-------------------
	public void FindAndRunCommandWithStringParams (string cmdstring)
	{
		try {	
			bool flagOpenWhenExec = false;
			// Splits on single spaces. The loop rejoins the remaining words with one space, so
			// "timescale 0.5" runs "timescale" with "0.5", and a bare command gets an empty
			// string.
			string[] cmdLine = cmdstring.Split(' ');
			object[] parameters;


			string param = string.Empty;
			for(int i = 1 ; i < cmdLine.Length ; i++){
				param += cmdLine[i];
				if(i < cmdLine.Length - 1) param += " ";
			}
			//Check for command
			MethodInfo command = GetMethodInfo(cmdLine[0].ToLower());
			if(command != null) {
				parameters = new object[]{param};
				if(command.ReturnType == typeof(bool))
				{
					flagOpenWhenExec = (bool)command.Invoke(this, parameters);
				}
				else
				{
					flagOpenWhenExec = true;
					command.Invoke(this, parameters);
				}
			}
			else {
				AppendLog("Command not found");
			}
		}
		catch (Exception e) {
			// Any failure is logged instead of thrown. This includes a method whose parameters
			// don't match the single string and an exception inside a command, which reflection
			// wraps, so its wrapper's message is what appears.
			AppendLog(e.Message);
		}
	}

	public MethodInfo GetMethodInfo (string cmd)
	{
		// Only public static methods, inherited ones included, can be run this way. Overloads
		// sharing a name raise an ambiguity exception, which the caller catches and logs.
		return this.GetType ().GetMethod (cmd, BindingFlags.FlattenHierarchy | BindingFlags.Static | BindingFlags.Public | BindingFlags.IgnoreCase);
	}

	private void SortMethodsByAttributePriority() 
	{

		// Every public static method is scanned, but only those carrying ConsoleGuiPriority become
		// commands. ConsoleGroup alone is ignored.
		MethodInfo[] methodInfoList = this.GetType().GetMethods (BindingFlags.FlattenHierarchy | BindingFlags.Static | BindingFlags.Public);
		foreach (var m in methodInfoList)
		{
			MethodInfo method = m as MethodInfo;
			object[] attributeRawList = method.GetCustomAttributes(true);
			bool flagPriorityAttributeEncountered = false;
			int cmdPriority = int.MaxValue;
			string cmdGroupName = null;

			for (int i = 0; i < attributeRawList.Length; i++)
			{
				Attribute attribute = attributeRawList[i] as Attribute;
				// Exact type comparison, so subclasses of these attributes are not recognised.
				if(attribute.GetType() == typeof(ConsoleGuiPriority))
				{
					flagPriorityAttributeEncountered = true;
					ConsoleGuiPriority priority = attribute as ConsoleGuiPriority;
					cmdPriority = priority.Priority;
				}
				else if(attribute.GetType() == typeof(ConsoleGroup))
				{
					ConsoleGroup group = attribute as ConsoleGroup;
					cmdGroupName = group.Group;
				}
			}
			if(flagPriorityAttributeEncountered)
			{
				
				// Every entry shares one callback, so the UI must pass the full command line, name
				// included, not just the arguments.
				CheatCommandInfo command = new CheatCommandInfo(method.Name, cmdPriority, FindAndRunCommandWithStringParams, cmdGroupName); 
				_cheats.Add(command);
				CheatCommandAddedEvent.Invoke(command);
			}

		}
	}


	public static void AppendLog (string logMessage)
	{
		AppendLog(logMessage, string.Empty, LogType.Log);
	}

	public static void AppendLog (string logMessage, string stackTrace, LogType logType)
	{
		// Messages that arrive before a console exists are dropped.
		if (instance != null)
		{
			LogInfo info = new LogInfo(logMessage, stackTrace, logType);

			while (_logs.Count > MaxLogCount){
				_logs.Dequeue();
			}
			_logs.Enqueue(info);
			instance.LogAddedEvent.Invoke(info);
		}
	}

	//---------COMMAND METHODS DEFINITION--------------
	[ConsoleGuiPriority(8000)]
	[ConsoleGroup("Debug")]
	static public bool ClearCache (string stringParams)
	{
		Caching.ClearCache();
		AppendLog("Cache cleared");
		return true;
	}

	[ConsoleGuiPriority(8001)]
	[ConsoleGroup("Debug")]
	static public  bool UnloadUnused (string stringParams)
	{
		Resources.UnloadUnusedAssets ();
		// Collect, run finalizers, then collect again, so objects released by finalizers are
		// reclaimed in the same call.
		System.GC.Collect(System.GC.MaxGeneration, System.GCCollectionMode.Forced);
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect(System.GC.MaxGeneration, System.GCCollectionMode.Forced);

		AppendLog("Resources unloaded");

		return true;
	}

	[ConsoleGuiPriority(0)]
	[ConsoleGroup("Favorite")]
	static public bool TimeScale (string stringParams)
	{
		bool flagSuccessfulRun = false; 
		// With no argument, the scale toggles: exactly 1 becomes 8, and any other value, such as
		// 0.5, goes back to 1.
		if(stringParams == string.Empty) {
			if(Time.timeScale == 1) {
				Time.timeScale = 8;
			}
			else {
				Time.timeScale = 1;
			}
			flagSuccessfulRun = true;
		}
		else {
			string[] parameters = stringParams.Split(' ');
			float timeScale;
			// Only the first word is parsed. A negative or unparsable value leaves the scale
			// unchanged and logs the usage text.
			if(float.TryParse(parameters[0], out timeScale)){
				if(timeScale >= 0){
					Time.timeScale = timeScale;
					flagSuccessfulRun = true;
				}
			}
			if(!flagSuccessfulRun) {
				AppendLog("Usage: timescale <float value>\nvalue < 1 = slow motion\nvalue > 1 = speedup\nDo not put a negative number\nDefault value = 1.");
			}
		}
		// Runs even after a failed parse, so the current scale is logged and the console closes
		// either way.
		AppendLog("Time scale set to" + Time.timeScale);
		Close();
		return flagSuccessfulRun; //return this to signifiy that the console does need popping
	}

	[ConsoleGuiPriority(8003)]
	static public bool Env (string environmentKey)
	{
		if(environmentKey == string.Empty){
			// Logs one entry per variable, so with MaxLogCount at 1 only the last two remain in
			// Logs.
			foreach(System.Collections.DictionaryEntry variable in System.Environment.GetEnvironmentVariables()) {
				AppendLog(variable.Key+"="+variable.Value);
			}
		}
		else{
			// A missing variable is reported as the literal text "null".
			string valueEnv = "null";
			string env = System.Environment.GetEnvironmentVariable(environmentKey);
			if(env != null){
				valueEnv = env;
			}
			AppendLog(environmentKey+"="+valueEnv);
		}

		return true;
	}

	private void onUnityLog (string logString, string stackTrace, LogType type)
	{
		AppendLog(logString, stackTrace, type);
	}

	private void OnDestroy ()
	{
		// Only the owning console clears the static instance, so destroying a disabled duplicate
		// leaves the active one in place.
		Application.logMessageReceived -= onUnityLog;
		if (instance == this)
			instance = null;
	}
}

//Cheats will popup when this tag is found
public class ConsoleGuiPriority : System.Attribute {
	public int Priority;
	/// <summary>
	/// The number becomes the command's Priority. Debug commands here use 8000 and up, and
	/// TimeScale uses 0.
	/// </summary>
	public ConsoleGuiPriority (int priority) {
		Priority = priority;
	}
}

//Cheat Will popup with group name as label to toggle
public class ConsoleGroup : System.Attribute {
	public string Group;
	/// <summary>
	/// The label ends up as the command's GroupName.
	/// </summary>
	public ConsoleGroup (string group) {
		Group = group;
	}
}
