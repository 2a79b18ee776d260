/*
 * Defines small value types that wrap identifier strings (Zid, Pid, Snuid), plus two readonly
 * pairs that tie an Snid to a Pid or a Zid. Each wrapper compares with string ==, which is ordinal
 * and value-based. Each one hashes its string and prints "not set" when the string is null, so two
 * default instances are equal and hash to 0. Pid and Zid convert into each other through their
 * strings.
 */
using System;
using Wellezo.Core.Util;

namespace Wellezo.Dravalin.Services.Common
{
    public struct Zid
    {
        #region Constructors

        /// <summary>
        /// Any string is accepted, including null and empty; no format is checked.
        /// </summary>
        public Zid(string zid)
        {
            this.zid = zid;
        }

        #endregion //Constructors

        #region Public methods

        public override string ToString()
        {
            // A null string prints as "not set", so printing cannot tell a default Zid from one
            // built with that literal text.
            return this.zid == null ? "not set" : this.zid;
        }

        public override int GetHashCode()
        {
            // A null string hashes to 0, which matches equality: every null-valued Zid is equal to
            // every other one.
            return this.zid == null ? 0 : this.zid.GetHashCode();
        }

        public override bool Equals(object o)
        {
            // Boxed objects of any other type, and null, give false because the is test fails
            // first.
            return (o is Zid && ((Zid)o).zid == this.zid);
        }

        /// <summary>
        /// Compares the wrapped strings by value, so new Zid("a") == new Zid("a") is true even for
        /// different string instances.
        /// </summary>
        public static bool operator ==(Zid o1, Zid o2)
        {
            return o1.zid == o2.zid;
        }

        public static bool operator !=(Zid o1, Zid o2)
        {
            return o1.zid != o2.zid;
        }

        #endregion //Pubic methods

        #region Private members

        /// <summary>
        /// Null until a constructor runs, because default(Zid) leaves it unset.
        /// </summary>
        private string zid;

        #endregion //Private members
    }

    public struct Pid
    {
        #region Constructors

        public Pid(string pid)
        {
			this.pid = pid;
        }

        #endregion //Constructors

        #region Public methods

        /// <summary>
        /// Copies the string as is, so a null pid gives a null Zid.
        /// </summary>
        public Zid ToZid()
        {
            return new Zid(this.pid);
        }

        public static Pid FromZid(Zid zid)
        {
            // Goes through ToString, so a default Zid becomes a Pid that holds the text "not set",
            // and that Pid is not equal to default(Pid).
            return new Pid(zid.ToString());
        }

        public override string ToString()
        {
            return this.pid == null ? "not set" : this.pid;
        }

        public override int GetHashCode()
        {
            return this.pid == null ? 0 : this.pid.GetHashCode();
        }

        public override bool Equals(object o)
        {
            return (o is Pid && ((Pid)o).pid == this.pid);
        }

        public static bool operator ==(Pid o1, Pid o2)
        {
            return o1.pid == o2.pid;
        }

        public static bool operator !=(Pid o1, Pid o2)
        {
            return o1.pid != o2.pid;
        }

        #endregion //Public methods

        #region Private members

        private string pid;

        #endregion //Private members
    }

    public struct Snuid
    {
        #region Constructors

        public Snuid(string snuid)
        {
			this.snuid = snuid;
        }

        #endregion //Constructors

        #region Public methods

        public override string ToString()
        {
            return this.snuid == null ? "not set" : this.snuid;
        }

        public override int GetHashCode()
        {
            return this.snuid == null ? 0 : this.snuid.GetHashCode();
        }

        public override bool Equals(object o)
        {
            return (o is Snuid && ((Snuid)o).snuid == this.snuid);
        }

        public static bool operator ==(Snuid o1, Snuid o2)
        {
            return o1.snuid == o2.snuid;
        }

        public static bool operator !=(Snuid o1, Snuid o2)
        {
            return o1.snuid != o2.snuid;
        }

        #endregion //Public methods

        #region Private members

        private string snuid;

        #endregion //Private members
    }

    /// <summary>
    /// Immutable pairing of an Snid with a player Pid; equality is the default struct comparison,
    /// because it is not overridden.
    /// </summary>
    public struct PidInfo
    {
        #region Public Members

        public readonly Wellezo.Core.Util.Snid Snid;
        public readonly Pid PlayerId;
        #endregion

        #region Constructor
        public PidInfo(Wellezo.Core.Util.Snid snid, Pid pid)
        {
            this.Snid = snid;
            this.PlayerId = pid;
        }

        #endregion //Constructor
        public override String ToString()
        {
            // Each part uses its own ToString, so an unset Pid appears as "pid = not set".
            return String.Concat("snid = ", Snid.ToString(), ", pid = ", PlayerId.ToString());
        }
    }

    public struct ZidInfo
    {
        #region Public Members

        public readonly Wellezo.Core.Util.Snid Snid;
        public readonly Zid Zid;

        #endregion

        #region Constructor
        public ZidInfo(Wellezo.Core.Util.Snid snid, Zid zid)
        {
            this.Snid = snid;
            this.Zid = zid;
        }

        #endregion //Constructor
        public override String ToString()
        {
            return String.Concat("snid = ", Snid.ToString(), ", zid = ", Zid.ToString());
        }
    }
}
