/*
 * Leaderboard error codes in blocks that start at 100, 200, 300, 400 and 600; each member without
 * an explicit value is one more than the member before it.
 */
namespace Legacy.Wellezo.Dravalin.LeaderboardsV2Model
{
	public enum LeaderboardErrorCode
	{
		/// <summary>
		/// This block runs from 100 to 113, ending with NoClientWrite.
		/// </summary>
		MissingAppIdInRequest = 100,
		InvalidAppId,
		MissingAppIdInHeader,
		MismatchedAppId,
		AppAuthRequired,
		UnsupportedNetworkId,
		InvalidSelfAuth1,
		InvalidSelfAuth2,
		InvalidSelfAuth3,
		InvalidSelfAuth4,
		PBRFailure,
		DAPIAuthFailure,
		InvalidPassword,
		NoClientWrite,
		AppIdMissing = 200,
		LeaderboardMissingFromRequest,
		LeaderboardDisabled,
		LeaderboardNameTooLong,
		/// <summary>
		/// This block runs up to DefaultTierMissing at 316; for example, InvalidJson2 is 308.
		/// </summary>
		UnknownTemplate = 300,
		InvalidJson1,
		PeriodNotFound,
		ScoresNotAvailableForPeriod,
		TierNotFound,
		BucketNotFound,
		FieldInvalid_Incr,
		FieldInvalid_Score,
		InvalidJson2,
		QueryTypeMissing,
		QueryTypeUnknown,
		FieldInvalid_BeforeOrAfter,
		FieldInvalid_Rank,
		OperationTypeInvalid,
		IDsMissing,
		IncrCannotChangeTier,
		DefaultTierMissing,
		/// <summary>
		/// This block ends with InvalidValue at 410.
		/// </summary>
		BadKey = 400,
		BadValue,
		BadKeyLength,
		BadValueLength,
		BadKeyChars,
		BadValueChars,
		BadValueSize,
		VadKeyFormat,
		BadValueFormat,
		ValueNotMutable,
		InvalidValue,
		PreflightValidationFail = 600
	}
}
