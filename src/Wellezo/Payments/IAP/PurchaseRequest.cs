/*
 * Records one purchase attempt under a fresh GUID request id, together with its product, metadata,
 * start time and failure flag. Identity is the request id alone: Equals and GetHashCode compare
 * only RequestId, so two requests for the same product stay distinct. A request counts as expired
 * once more than REQUEST_EXPIRATION_IN_DAYS days have passed since StartTime, measured in local
 * time.
 */
using System;
using Wellezo.Payments.IAP.Impl;
using System.Collections.Generic;
using Wellezo.Core.Util;

namespace Wellezo.Payments.IAP
{
	public class PurchaseRequest : IEquatable<PurchaseRequest>
	{
        public const int REQUEST_EXPIRATION_IN_DAYS = 10;
        private readonly TimeSpan Expires = TimeSpan.FromDays(REQUEST_EXPIRATION_IN_DAYS);

		public PurchaseRequest()
		{
		}

        public string RequestId { get; internal set; }
        public PurchasableItem PurchasableItem { get; set; }
        public string ProductId { get; internal set; }
        public Dictionary<string, object> Metadata { get; internal set; }
		public DateTime StartTime { get; set; }
        public bool Failed { get; set; }

        /// <summary>
        /// Null metadata becomes an empty dictionary, so created requests always have Metadata.
        /// StartTime is the local current time and Failed starts false.
        /// </summary>
        public static PurchaseRequest CreateRequest(string productId, Dictionary<string, object> metadata = null) 
        {
            if (metadata == null) 
            {
                metadata = new Dictionary<string, object>(0);
            }
            var requestId = Guid.NewGuid();
            return new PurchaseRequest() 
            {
                RequestId = requestId.ToString(),
                ProductId = productId,
                Metadata = metadata,
                StartTime = DateTime.Now,
                Failed = false
            };
        }    

        /// <summary>
        /// The comparison is strict: a request started exactly 10 days ago has not expired yet,
        /// while one started 10 days and one second ago has.
        /// </summary>
        public bool HasExpired() 
        {
            var currTime = DateTime.Now;
            var duration = currTime.Subtract(this.StartTime);
            
            var expired = duration > this.Expires;
            return expired;
        }

		public override bool Equals(Object obj)
		{
            PurchaseRequest item = obj as PurchaseRequest;
			if (item == null)
			{
				return false;
			}
            return Equals(item);
		}

        /// <summary>
        /// RequestId must be set before hashing; on a request made with the parameterless
        /// constructor and given no id, this throws.
        /// </summary>
        public override int GetHashCode()
        {
            return RequestId.GetHashCode();
        }

        public bool Equals(PurchaseRequest other)
        {
            if (other == null)
            {
                return false;
            }
            return RequestId.Equals(other.RequestId);
        }

        public override string ToString()
        {
            return string.Format("[RequestId={0}, PurchasableItem={1}, ProductId={2}, StartTime={3}, Metadata={4}, Failed={5}]", RequestId, PurchasableItem, ProductId, StartTime, Metadata.GetCollectionAsString(), Failed);
        }
    }


}
