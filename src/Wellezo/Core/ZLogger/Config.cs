using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Wellezo.Core.ZLogger
{
	/// <summary>
	/// Config.
	/// </summary>
	public sealed class Config
	{
		private static object lockObj = new object();
		
		/// <summary>
		/// Keys are stored lower-cased by RegisterAppender, so lookups here and in
		/// LogConfig.Appenders are case-insensitive only because both sides are lower-cased.
		/// </summary>
		private static readonly Dictionary<string, IAppender> allAppenders = new Dictionary<string, IAppender>();
		/// <summary>
		/// Capped at 31 so every appender's bit position fits in the uint mask built by
		/// GetAppenders.
		/// </summary>
		private const int MaxAppenders = 31;
		/// <summary>
		/// Maps a bit position to an appender key; slot n holds the key of the (n+1)th distinct
		/// appender registered since the last clear.
		/// </summary>
		private static string[] appenderIndexMap = new string[MaxAppenders];
		
		private static Config currentConfig;
		private static string playerId = null;
		
		/// <summary>
		/// Rebuilt from allAppenders on every registration, so it always mirrors the dictionary's
		/// values.
		/// </summary>
		private static List<IAppender> _appendersList = new List<IAppender>();
		private readonly List<LogConfig> logConfigs;
		
		/// <summary>
		/// LogConfig.
		/// </summary>
		public class LogConfig
		{
			/// <summary>
			/// Initializes a new instance of the <see cref="LogConfig"/> class.
			/// </summary>
			/// <param name='enable'>
			/// Enable.
			/// </param>
			/// <param name='level'>
			/// Level.
			/// </param>
			/// <param name='pattern'>
			/// Pattern.
			/// </param>
			/// <param name='appenders'>
			/// Appenders.
			/// </param>
			/// <param name='playerIds'>
			/// Player identifiers.
			/// </param>
			public LogConfig (bool enable, LogLevel level, string pattern, HashSet<string> appenders, HashSet<string> playerIds)
			{
				Enable = enable;
				Level = level;
				Pattern = new Regex(pattern);
				Appenders = appenders;
				PlayerIds = playerIds;
			}
			
			/// <summary>
			/// Gets a value indicating whether this <see cref="LogConfig"/> enable.
			/// </summary>
			/// <value>
			/// <c>true</c> if enable; otherwise, <c>false</c>.
			/// </value>
			public bool Enable { get; private set; }
			/// <summary>
			/// Gets the level.
			/// </summary>
			/// <value>
			/// The level.
			/// </value>
			public LogLevel Level { get; private set; }
			/// <summary>
			/// Gets the pattern.
			/// </summary>
			/// <value>
			/// The pattern.
			/// </value>
			public Regex Pattern { get; private set; }
			
			/// <summary>
			/// Gets the appenders.
			/// </summary>
			/// <value>
			/// The appenders.
			/// </value>
			public HashSet<string> Appenders { get; private set; }
			
			/// <summary>
			/// Gets the player identifiers.
			/// </summary>
			/// <value>
			/// The player identifiers.
			/// </value>
			public HashSet<string> PlayerIds { get; private set; }
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Config"/> class.
		/// </summary>
		/// <param name='configLines'>
		/// Config lines.
		/// </param>
		private Config (IEnumerable<string> configLines)
		{
			// Each config line is read as: first character is the field delimiter, then
			// enable|level|pattern|appenders[|playerIds]. For example
			// "|enable|Error|.*|console,file|p1,p2" gives enable=true, level Error, pattern ".*",
			// appenders {console,file}, players {p1,p2}.
			List<LogConfig> newConfigs = new List<LogConfig>(10);
			
			if (configLines != null) 
			{
				foreach (string line in configLines)
				{
					// Null lines and lines of length 0 or 1 are skipped silently, since they hold
					// no field after the delimiter.
					if (line != null && line.Length > 1)
					{
						char delim = line[0];
						string[] tokens = line.Substring(1).Split(delim);
						
						// Lines with fewer than four fields are dropped without error; only a bad
						// level or bad regex throws, which Load turns into InvalidFormat.
						if (tokens.Length >= 4)
						{
							// Any first field other than "enable" (any case) makes this a
							// disabling rule.
							bool enable = tokens[0].ToLower() == "enable";
							LogLevel level = (LogLevel) Enum.Parse(typeof(LogLevel), tokens[1], true);
							
							HashSet<string> appenders = new HashSet<string>();
							
							foreach (string appender in tokens[3].Split(','))
							{
								// Appender names are lower-cased to match the lower-cased keys in
								// appenderIndexMap.
								appenders.Add(appender.ToLower().Trim());
							}
							
							// Left null when there is no fifth field; GetAppenders treats null and
							// empty alike as "all players".
							HashSet<string> playerIds = null;
							
							if (tokens.Length >= 5)
							{
								playerIds = new HashSet<string>();
								foreach (string pid in tokens[4].Split(','))
								{
									playerIds.Add(pid.Trim());
								}
							}
							
							LogConfig logConfig = new LogConfig(enable, level, tokens[2], appenders, playerIds);
							newConfigs.Add(logConfig);
						}
					}
				}
			}
			
			logConfigs = newConfigs;
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Config"/> class.
		/// </summary>
		/// <param name='logConfigs'>
		/// Log configs.
		/// </param>
		public Config(IEnumerable<LogConfig> logConfigs)
		{
			this.logConfigs = new List<LogConfig>(logConfigs);
		}
		
		/// <summary>
		/// Occurs when on config changed.
		/// </summary>
		public static event Action OnConfigChanged;
		
		private static void RaiseConfigChanged()
		{
			if (OnConfigChanged != null)
			{
				OnConfigChanged();
			}
		}
		
		/// <summary>
		/// Gets or sets the current config.
		/// </summary>
		/// <value>
		/// The current.
		/// </value>
		public static Config Current
		{
			get
			{
				lock (lockObj)
				{
					if (currentConfig == null)
					{	// create a default config if it has not already been created
						// The default rule sends Info and above from every source to "console";
						// registering the console appender here makes the default usable without
						// any setup.
						currentConfig = new Config(new LogConfig[] { new LogConfig(true, LogLevel.Info, ".*", new HashSet<string>() {
								"console"
							},
							new HashSet<string>()
						)});
						
						// Called while lockObj is already held; this works because Monitor locks
						// are re-entrant on the same thread.
						RegisterAppender("console", new ConsoleAppender());
					}
					
					return currentConfig;
				}
			}
			set 
			{ 
				lock (lockObj)
				{
					currentConfig = value;
				}
				// Raised outside the lock so handlers that read Current or call GetAppenders
				// cannot deadlock against another thread.
				RaiseConfigChanged();
			}
		}
		
		/// <summary>
		/// Gets or sets the player identifier.
		/// </summary>
		/// <value>
		/// The player identifier.  Null signifies no player id.
		/// </value>
		public static string PlayerId 
		{ 
			get 
			{
				return playerId;
			}
			set 
			{
				SetPlayerId(value);
			}
		}
		
		/// <summary>
		/// Registers the appender.
		/// </summary>
		/// <returns>
		/// The appender.
		/// </returns>
		/// <param name='key'>
		/// Key.
		/// </param>
		/// <param name='appender'>
		/// Appender.
		/// </param>
		public static bool RegisterAppender (string key, IAppender appender)
		{
			// slightly confusing, but you can only ever get the current config, so we want to do all
			// the work here. Otherwise the 'factories' will throw a fit.
			if (key == null) 
			{
				throw new ArgumentException("RegisterAppender: key was null.");
			}
			
			if (appender == null)
			{
				throw new ArgumentException("RegisterAppender: appender was null.");
			}
			
			lock (lockObj)
			{
				key = key.ToLower();
				// The count is checked before knowing whether the key is new, so once 31 appenders
				// exist even replacing an existing key throws.
				if (allAppenders.Count == MaxAppenders)
				{
					throw new Exception("Attempting to register too many appenders.  " + key);
				}
				
				bool brandNew = false;
				
				if (!allAppenders.ContainsKey(key))
				{
					brandNew = true;
				}
				
				// Replacing an existing key keeps its bit position, so masks already computed stay
				// valid and no change event is raised.
				allAppenders[key] = appender;
				
				_appendersList.Clear();
				_appendersList.AddRange(allAppenders.Values);
				
				if (brandNew)
				{
					// The new key takes the next free bit, equal to the count after insertion
					// minus one; for example the fourth distinct appender gets bit 3.
					appenderIndexMap[allAppenders.Count - 1] = key;
					RaiseConfigChanged();
				}

				return true;
			}
		}
		
		/// <summary>
		/// Clears the appenders.
		/// </summary>
		public static void ClearAppenders ()
		{
			lock (lockObj)
			{
				allAppenders.Clear();
				_appendersList.Clear();
				// Bit positions restart from zero after a clear, so any mask computed before it
				// may now point at different appenders.
				appenderIndexMap = new string[MaxAppenders];
			}
		}

		/// <summary>
		/// Returns the appender associated with the bit positioned index.
		/// </summary>
		/// <returns>
		/// The appender.
		/// </returns>
		/// <param name='index'>
		/// Index.
		/// </param>
		public static IAppender GetAppender(int index)
		{
			lock(lockObj)
			{
				if (index < 0 || index >= appenderIndexMap.Length)
				{
					throw new ArgumentException("GetAppender: index was invalid: " + index);
				}
				
				// Rejects bit positions that were never assigned, so a stale mask fails loudly
				// instead of returning the wrong appender.
				if (appenderIndexMap[index] == null || !allAppenders.ContainsKey(appenderIndexMap[index]))
				{
					throw new ArgumentException("GetAppender: index does not point to a valid appender: " + index);
				}
				
				return allAppenders[appenderIndexMap[index]];
			}
		}
		
		/// <summary>
		/// Sets the player identifier.
		/// </summary>
		/// <param name='newPlayerId'>
		/// New player identifier.
		/// </param>
		public static void SetPlayerId(string newPlayerId)
		{
			lock (lockObj)
			{
				playerId = newPlayerId;
			}
			RaiseConfigChanged();
		}
		
		/// <summary>
		/// Loads from file.
		/// </summary>
		/// <returns>
		/// The from file.
		/// </returns>
		/// <param name='filename'>
		/// Filename.
		/// </param>
		public static LoadConfigResult LoadFromFile (string filename)
		{
			// A missing file is reported as NotFound; any read or parse failure after this becomes
			// Unknown.
			if (!System.IO.File.Exists(filename))
			{
				return new LoadConfigResult(ZLoggerLoadError.NotFound);
			}
			
			try
			{
				string[] configLines = System.IO.File.ReadAllLines(filename);
				return Config.Load(configLines);
			}
			catch (Exception)
			{
				return new LoadConfigResult(ZLoggerLoadError.Unknown);
			}
		}

		/// <summary>
		/// Load an instance of the <see cref="Config"/> class by the given config lines.
		/// </summary>
		/// <param name='configLines'>
		/// Config lines.
		/// </param>
		public static LoadConfigResult Load (IEnumerable<string> configLines)
		{
			try
			{
				return new LoadConfigResult(new Config(configLines));
			}
			catch (Exception)
			{
				return new LoadConfigResult(ZLoggerLoadError.InvalidFormat);
			}
		}
		
		/// <summary>
		/// Gets the log configs.
		/// </summary>
		/// <value>
		/// The log configs.
		/// </value>
		public LogConfig[] LogConfigs
		{
			get
			{
				lock (lockObj)
				{
					return this.logConfigs.ToArray();
				}
			}
		}
		
		/// <summary>
		/// Adds the log config.
		/// </summary>
		/// <returns>
		/// The log config.
		/// </returns>
		/// <param name='logConfig'>
		/// If set to <c>true</c> log config.
		/// </param>
		public bool AddLogConfig (LogConfig logConfig)
		{
			bool added = false;
			lock (lockObj)
			{
				// Contains uses reference equality on LogConfig, so an identical but separate rule
				// object is still added.
				if (!this.logConfigs.Contains(logConfig))
				{
					this.logConfigs.Add(logConfig);
					added = true;
				}
			}
			
			if (added)
			{
				RaiseConfigChanged();
			}
			
			return added;
		}
		
		/// <summary>
		/// Removes the log config.
		/// </summary>
		/// <returns>
		/// The log config.
		/// </returns>
		/// <param name='logConfig'>
		/// Config.
		/// </param>
		public bool RemoveLogConfig (LogConfig logConfig)
		{
			bool removed;
			lock (lockObj)
			{
				removed = this.logConfigs.Remove(logConfig);
			}
			
			if (removed)
			{
				RaiseConfigChanged();
			}
			
			return removed;
		}
		
		/// <summary>
		/// Gets the appenders.
		/// </summary>
		/// <returns>
		/// The appenders.
		/// </returns>
		/// <param name='name'>
		/// Name.
		/// </param>
		/// <param name='level'>
		/// Level.
		/// </param>
		public uint GetAppenders (string name, LogLevel level)
		{
			// Rules are applied in list order, later ones overriding earlier ones, so one rule can
			// enable an appender and a later one disable it again.
			uint appendersBits = 0;
			
			lock (lockObj)
			{
				foreach (LogConfig logConfig in this.logConfigs)
				{
					// A rule restricted to players never matches while PlayerId is null.
					if (logConfig.PlayerIds == null || 
					    logConfig.PlayerIds.Count == 0 ||
					    (playerId != null && logConfig.PlayerIds.Contains(playerId)))
					{
						// only process the log config if there are no player restrictions or, in the alternative, there
						// are restrictions and we match (playerId is not null in this case)
						if (logConfig.Pattern.IsMatch(name))
						{
							// An enabling rule applies at its level and above; a disabling rule
							// applies at its level and below, for example disable at Warn clears
							// bits for Trace through Warn.
							if ((logConfig.Enable && level >= logConfig.Level) ||
						    	(!logConfig.Enable && level <= logConfig.Level))
							{	// turning things on
								for (int i = 0; i < allAppenders.Count; ++i)
								{	// NOTE
									//	this is not ideal - LogConfigs are essentially meaningless
									//	once applied to appenders (hence the bitfield), but are 
									//	still tracked for future changes to appenders
									if (logConfig.Appenders.Contains(appenderIndexMap[i]))
									{
										if (logConfig.Enable)
										{
											// Bit i is set when the appender registered at
											// position i is named by this rule.
											appendersBits |= (uint) (1U << i);
										}
										else
										{
											appendersBits &= (uint) ~(1U << i);
										}
									}
								}
							}
						}
					}
				}
			}
			
			return appendersBits;
		}
	}
}
