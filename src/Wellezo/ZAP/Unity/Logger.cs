namespace Wellezo.ZAP.Unity {
  using UnityEngine;

  /**
    *  Logging utility class for ZAP.
    */
  public static class Logger {
    static bool enabled = false;
    /**
      * Indicates global logging setting.
      * @return true if logging is enabled, false otherwise.
      */
    public static bool Enabled { 
      private get { return enabled; } 
      set { enabled = value; 
        // The setting is forwarded to the native SDK as well, so native logging follows the same
        // switch.
        NativeInterface.LoggingEnabled = value; } 
    }

    /**
      * Indicates logging memory stats
      */
    public static bool MemoryLogEnabled { 
      set { NativeInterface.MemoryLoggingEnabled = value; }
    }
    
    /**
      * Log a warning.
      * @param message message to log.
      */
    public static void LogWarning(string message) {
      // Warnings are gated by Enabled, which is false by default.
      if (Enabled) {
      }
    }
  }
}
