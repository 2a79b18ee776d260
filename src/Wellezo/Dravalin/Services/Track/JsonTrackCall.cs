/*
 * Pairs a JSON fragment with a track type as a value-type track call. Its serialized data is only
 * the fragment's text, and storage writes the type separately.
 */
using Wellezo.Core.JsonUtil;

namespace Wellezo.Dravalin.Services.Track
{
    public struct JsonTrackCall : ITrackCall
    {
        public JsonTrackCall(JsonFragment json, string type)
            : this()
        {
            this.Json = json;
            this.TrackType = type;
        }

        public JsonFragment Json { get; private set; }

        public string TrackType { get; private set; }

        public string SerializeData()
        {
            return this.ToString();
        }

        public override string ToString()
        {
            return this.Json.ToString();
        }

        /// <summary>
        /// Two calls are equal when both fragment and type match. GetHashCode uses only the
        /// fragment, which stays consistent because equal values share equal fragments.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is JsonTrackCall) 
            {
                JsonTrackCall that = (JsonTrackCall)obj;
                return this.Json.Equals(that.Json) && this.TrackType.Equals(that.TrackType);
            }

            return false;
        }

        public override int GetHashCode()
        {
            return this.Json.GetHashCode();
        }
    }
}
