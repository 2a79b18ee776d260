/*
 * Declares the tracking-event API that concrete track services implement. It also declares the
 * Taxonomy value, which classifies counts, messages, sessions, languages, associations and economy
 * events into up to five named levels. Every tracking call takes an optional onSuccess callback,
 * which defaults to null.
 */
using System;

namespace Wellezo.Metrics.Analytics.ExternalFacades
{
	public class Taxonomy
    {
        /// <summary>
        /// The first constructor parameter has this enum type and a default value, so a string
        /// passed positionally cannot bind to it and fails to compile. Callers therefore must name
        /// levels, as in new Taxonomy(kingdom: "a", genus: "b"), and any level they do not name
        /// stays null.
        /// </summary>
        public enum ParamEnforcer { UseNamedParameters }

        /// <summary>
        /// The setters are private, so the levels are fixed once the object has been constructed.
        /// </summary>
        public string Kingdom { get; private set; }
        public string Phylum { get; private set; }
        public string Class { get; private set; }
        public string Family { get; private set; }
        public string Genus { get; private set; }

        public Taxonomy(
            Taxonomy.ParamEnforcer first = Taxonomy.ParamEnforcer.UseNamedParameters,
            string kingdom = null,
            string phylum = null,
            string clazz = null,
            string family = null,
            string genus = null)
        {
            Kingdom = kingdom;
            Phylum = phylum;
            Class = clazz;
            Family = family;
            Genus = genus;
        }
    }

    public abstract class TrackServiceBase
    {
        public abstract void LogCount(string counter, int value, Taxonomy taxonomy, string attribute, Action onSuccess = null);
        /// <summary>
        /// Same as the overload above, but with an explicit overrideFromTime passed to the
        /// implementation.
        /// </summary>
        public abstract void LogCount(string counter, int value, Taxonomy taxonomy, DateTime overrideFromTime, string attribute, Action onSuccess = null);
        public abstract void LogLevel(string level, Action onSuccess = null);
        public abstract void LogMessage(string channel, string status, DateTime? clientDeviceTs, Taxonomy taxonomy, Action onSuccess = null);
        public abstract void LogMessageClick(string channel, string clickType, Taxonomy taxonomy, Action onSuccess = null);
        public abstract void LogMessageClickSendKey(string sendKey, string clickType, Action onSuccess = null);
        public abstract void LogInstall(string channel, Action onSuccess = null);
        public abstract void LogLanguage(string language, bool isChanged, Taxonomy taxonomy, Action onSuccess = null);
        public abstract void LogVisit(string channel, bool isActive, Action onSuccess = null);
        public abstract void LogSession(DateTime startSession, DateTime endSession, DateTime activeTime, Taxonomy taxonomy, string attribute1, Action onSuccess = null);
        public abstract void LogAssociate(string attribute, string value, Taxonomy taxonomy, Action onSuccess = null);
        public abstract void LogEconomy(double amount1, string currency1, string currencyFlow, double totalAmount, double amount2, double amount3, Taxonomy taxonomy, Action onSuccess = null);
        public abstract void LogPayment(string transactionId, string currency1, double amount1, string currency2, double amount2, Action onSuccess = null);
    }
}
