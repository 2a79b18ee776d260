/*
 * Each public Write method maps one kind of track call onto keys of the JsonFragment it is given;
 * the class is static and keeps no state. Required arguments go straight to request.Put. Optional
 * ones go through the private Put helpers, which skip null and convert times, zids, networks and
 * client ids. Groups of fields that several calls share (taxonomy, override taxonomy, override
 * keys, sampling and goods) are written by private Write helpers, so every call kind that uses a
 * group produces the same keys for it.
 */
using System;
using System.Collections.Generic;
using Wellezo.Core.JsonUtil;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Dravalin.Services.Track
{
	/// <summary>
	/// Writes the fields of each kind of track call as "key":value members into an object that the
	/// caller has opened, so the same fields serve a single call (TrackServiceJson) and a batched
	/// one (JsonTrackCallFactory). Optional values that are null are left out; times go as Unix
	/// timestamps in seconds, enumerations as their report keys (TrackEnums), networks and client
	/// ids as numbers, zids as text.
	/// </summary>
	public static class TrackUtils
	{
		/// <summary>
		/// Writes a counter increment. Only counter is unconditional; value, attribute, taxonomy
		/// levels, sampling and overrideFromTime appear only when set. Example: value null and
		/// sampleRate 0.5 give counter, sampleRate and any set taxonomy levels, but no value or
		/// sampleByUser key.
		/// </summary>
		public static void WriteCount(JsonFragment request, string counter, int? value, Taxonomy taxonomy, string attribute, bool? sampleByUser, double? sampleRate, DateTime? overrideFromTime)
		{
			// counter is passed straight to Put rather than PutOptional, so no null check removes
			// it from the request.
			request.Put("counter", counter);
			PutOptional(request, "value", value);
			WriteTaxonomy(request, taxonomy);
			PutOptional(request, "attribute", attribute);
			WriteSampling(request, sampleByUser, sampleRate);
			PutTime(request, "overrideFromTime", overrideFromTime);
		}

		/// <summary>
		/// Writes only the detail lists and the sampling fields; each list key appears only when
		/// its array is non-null.
		/// </summary>
		public static void WriteCountDetail(JsonFragment request, string[] stringValues, int[] numberValues, bool? sampleByUser, double? sampleRate)
		{
			if (stringValues != null)
			{
				// The array is copied into a new List, so later changes to the caller's array do
				// not reach the fragment; an empty array still writes an empty list.
				request.Put("stringValues", new List<string>(stringValues));
			}
			if (numberValues != null)
			{
				request.Put("numberValues", new List<int>(numberValues));
			}
			WriteSampling(request, sampleByUser, sampleRate);
		}

		/// <summary>
		/// The metric goes as its report key from StringValue; value and taxonomy are optional, as
		/// in WriteCount.
		/// </summary>
		public static void WritePerf(JsonFragment request, PerfMetric metric, int? value, Taxonomy taxonomy, bool? sampleByUser, double? sampleRate)
		{
			request.Put("metric", metric.StringValue());
			PutOptional(request, "value", value);
			WriteTaxonomy(request, taxonomy);
			WriteSampling(request, sampleByUser, sampleRate);
		}

		/// <summary>
		/// Both numeric values and isChanged are optional; an isChanged of false is still written,
		/// since only null is skipped.
		/// </summary>
		public static void WriteLanguage(JsonFragment request, string language, int? value1, int? value2, Taxonomy taxonomy, bool? isChanged)
		{
			request.Put("language", language);
			PutOptional(request, "value1", value1);
			PutOptional(request, "value2", value2);
			WriteTaxonomy(request, taxonomy);
			PutOptional(request, "isChanged", isChanged);
		}

		/// <summary>
		/// numFriends is a plain int and is always written, so 0 appears as 0 rather than being
		/// left out; only experimentName may be missing.
		/// </summary>
		public static void WriteNumFriends(JsonFragment request, NumFriendsMetric metric, int numFriends, string experimentName)
		{
			request.Put("metric", metric.StringValue());
			request.Put("numFriends", numFriends);
			PutOptional(request, "experimentName", experimentName);
		}

		/// <summary>
		/// age and gender are required and always written, and every other demographic field only
		/// when non-null. birthdate becomes a timestamp through PutTime. An empty string for a
		/// field such as email is not null, so it is still sent.
		/// </summary>
		public static void WriteDemographic(JsonFragment request, int age, string firstName, string lastName, string userName, Gender gender, string email, string locale, string timezone, int? ageMax, int? ageMin, DateTime? birthdate, string city, string state, string country, string zip, string ip, string ipCountry, string phone, string pictureUrl, bool? emailStatus, string education)
		{
			request.Put("age", age);
			PutOptional(request, "firstName", firstName);
			PutOptional(request, "lastName", lastName);
			PutOptional(request, "userName", userName);
			request.Put("gender", gender.StringValue());
			PutOptional(request, "email", email);
			PutOptional(request, "locale", locale);
			PutOptional(request, "timezone", timezone);
			PutOptional(request, "ageMax", ageMax);
			PutOptional(request, "ageMin", ageMin);
			PutTime(request, "birthdate", birthdate);
			PutOptional(request, "city", city);
			PutOptional(request, "state", state);
			PutOptional(request, "country", country);
			PutOptional(request, "zip", zip);
			PutOptional(request, "ip", ip);
			PutOptional(request, "ipCountry", ipCountry);
			PutOptional(request, "phone", phone);
			PutOptional(request, "pictureUrl", pictureUrl);
			PutOptional(request, "emailStatus", emailStatus);
			PutOptional(request, "education", education);
		}

		/// <summary>
		/// Every auth field is optional, so a call with all nulls adds no keys at all.
		/// </summary>
		public static void WriteAuth(JsonFragment request, string authFlow, DateTime? authTime, string ip, bool? ssoStatus, Snuid? connectedSnUid, Snid? connectedSnid, Zid? connectedZid, string sessionId)
		{
			PutOptional(request, "authFlow", authFlow);
			PutTime(request, "authTime", authTime);
			PutOptional(request, "ip", ip);
			PutOptional(request, "ssoStatus", ssoStatus);
			// The social network user id is checked inline and written as its ToString text, as
			// PutZid writes zids.
			if (connectedSnUid != null)
			{
				request.Put("connectedSnUid", connectedSnUid.Value.ToString());
			}
			PutSnid(request, "connectedSnid", connectedSnid);
			PutZid(request, "connectedZid", connectedZid);
			PutOptional(request, "sessionId", sessionId);
		}

		/// <summary>
		/// attribute is required. value2 and value3 are nullable longs boxed by PutOptional, so
		/// only those that have a value are written.
		/// </summary>
		public static void WriteAssociate(JsonFragment request, string attribute, string value1, Taxonomy taxonomy, long? value2, long? value3, string value4)
		{
			request.Put("attribute", attribute);
			PutOptional(request, "value1", value1);
			WriteTaxonomy(request, taxonomy);
			PutOptional(request, "value2", value2);
			PutOptional(request, "value3", value3);
			PutOptional(request, "value4", value4);
		}

		/// <summary>
		/// All visit fields are optional: fromZid goes as text and fromSnid as a number through the
		/// helpers, and fromTs as a timestamp.
		/// </summary>
		public static void WriteVisit(JsonFragment request, bool? isActive, Taxonomy taxonomy, string channel, Zid? fromZid, Snid? fromSnid, DateTime? fromTs, int? externalSendId)
		{
			PutOptional(request, "isActive", isActive);
			WriteTaxonomy(request, taxonomy);
			PutOptional(request, "channel", channel);
			PutZid(request, "fromZid", fromZid);
			PutSnid(request, "fromSnid", fromSnid);
			PutTime(request, "fromTs", fromTs);
			PutOptional(request, "externalSendId", externalSendId);
		}

		/// <summary>
		/// startTs and endTs are non-nullable, so PutTime receives them converted to a DateTime?
		/// that has a value and always writes them. activeTime is written the same way, but only
		/// when set.
		/// </summary>
		public static void WriteSession(JsonFragment request, DateTime startTs, DateTime endTs, DateTime? activeTime, Taxonomy taxonomy, string attribute1)
		{
			PutTime(request, "startTs", startTs);
			PutTime(request, "endTs", endTs);
			PutTime(request, "activeTime", activeTime);
			WriteTaxonomy(request, taxonomy);
			PutOptional(request, "attribute1", attribute1);
		}

		/// <summary>
		/// channel is required for an install; sendKey, externalSendId and overrideFromTime are
		/// optional, and overrideFromTime is written as a timestamp.
		/// </summary>
		public static void WriteInstall(JsonFragment request, string channel, string sendKey, Taxonomy taxonomy, int? externalSendId, DateTime? overrideFromTime)
		{
			request.Put("channel", channel);
			PutOptional(request, "sendKey", sendKey);
			WriteTaxonomy(request, taxonomy);
			PutOptional(request, "externalSendId", externalSendId);
			PutTime(request, "overrideFromTime", overrideFromTime);
		}

		/// <summary>
		/// Writes the same two keys as WritePreinstallSendKey: sendKey always, externalSendId only
		/// when set.
		/// </summary>
		public static void WriteInstallSendKey(JsonFragment request, string sendKey, int? externalSendId)
		{
			request.Put("sendKey", sendKey);
			PutOptional(request, "externalSendId", externalSendId);
		}

		/// <summary>
		/// A preinstall carries only taxonomy levels; with a null taxonomy the call adds nothing.
		/// </summary>
		public static void WritePreinstall(JsonFragment request, Taxonomy taxonomy)
		{
			WriteTaxonomy(request, taxonomy);
		}

		public static void WritePreinstallSendKey(JsonFragment request, string sendKey, int? externalSendId)
		{
			request.Put("sendKey", sendKey);
			PutOptional(request, "externalSendId", externalSendId);
		}

		/// <summary>
		/// An uninstall carries no fields of its own, only the standard properties.
		/// </summary>
		public static void WriteUninstall(JsonFragment request)
		{
		}

		/// <summary>
		/// Both prior identities are required. priorSnid is written as its int conversion and
		/// priorZid as its ToString text, matching PutSnid and PutZid but without their null
		/// checks.
		/// </summary>
		public static void WriteSocialNetworkTransition(JsonFragment request, Snid priorSnid, Zid priorZid)
		{
			request.Put("priorSnid", (int)priorSnid);
			request.Put("priorZid", priorZid.ToString());
		}

		/// <summary>
		/// milestone is required; value is optional text.
		/// </summary>
		public static void WriteMilestone(JsonFragment request, string milestone, string value)
		{
			request.Put("milestone", milestone);
			PutOptional(request, "value", value);
		}

		public static void WriteLevel(JsonFragment request, int level)
		{
			request.Put("level", level);
		}

		/// <summary>
		/// channel is required and the target fields are optional; the from and to client ids go as
		/// numbers through PutClientId.
		/// </summary>
		public static void WriteBuildSendKey(JsonFragment request, string channel, Taxonomy taxonomy, int? externalSendId, ClientId? fromClientId, ClientId? toClientId, int? toGameId, Snid? toSnid, Zid? toZid)
		{
			request.Put("channel", channel);
			WriteTaxonomy(request, taxonomy);
			PutOptional(request, "externalSendId", externalSendId);
			PutClientId(request, "fromClientId", fromClientId);
			PutClientId(request, "toClientId", toClientId);
			PutOptional(request, "toGameId", toGameId);
			PutSnid(request, "toSnid", toSnid);
			PutZid(request, "toZid", toZid);
		}

		/// <summary>
		/// Takes the old send key (required) and optional overrides. The taxonomy here goes under
		/// override-prefixed keys, so an overrideTaxonomy with Kingdom set yields overrideKingdom,
		/// not kingdom.
		/// </summary>
		public static void WriteRebuildSendKey(JsonFragment request, string sendKeyOld, string overrideChannel, Taxonomy overrideTaxonomy, int? overrideExternalSendId, string overrideKey1, string overrideKey2, string overrideKey3, string overrideKey4, string overrideKey5, bool? setNewSendTime, ClientId? overrideFromClientId, ClientId? overrideToClientId, int? overrideToGameId, Snid? overrideToSnid, Zid? overrideToZid)
		{
			request.Put("sendKeyOld", sendKeyOld);
			PutOptional(request, "overrideChannel", overrideChannel);
			WriteOverrideTaxonomy(request, overrideTaxonomy);
			PutOptional(request, "overrideExternalSendId", overrideExternalSendId);
			WriteOverrideKeys(request, overrideKey1, overrideKey2, overrideKey3, overrideKey4, overrideKey5);
			PutOptional(request, "setNewSendTime", setNewSendTime);
			PutClientId(request, "overrideFromClientId", overrideFromClientId);
			PutClientId(request, "overrideToClientId", overrideToClientId);
			PutOptional(request, "overrideToGameId", overrideToGameId);
			PutSnid(request, "overrideToSnid", overrideToSnid);
			PutZid(request, "overrideToZid", overrideToZid);
		}

		/// <summary>
		/// sendKey is required. The recipient zids are written as a list of strings, or left out
		/// when the array is null.
		/// </summary>
		public static void WriteMessageSendKey(JsonFragment request, string sendKey, string status, Zid[] toZidList)
		{
			request.Put("sendKey", sendKey);
			PutOptional(request, "status", status);
			PutZids(request, "toZidList", toZidList);
		}

		/// <summary>
		/// Unlike in WriteMessageSendKey, sendKey is optional here. The message can also carry
		/// override keys, an override taxonomy and override target fields, each left out when null.
		/// </summary>
		public static void WriteMessage(JsonFragment request, Zid[] toZidList, string channel, string sendKey, string overrideKey1, string overrideKey2, string overrideKey3, string overrideKey4, string overrideKey5, DateTime? overrideFromTime, int? overrideExternalSendId, Taxonomy overrideTaxonomy, ClientId? overrideToClientId, int? overrideToGameId, Snid? overrideToSnid, string status)
		{
			PutZids(request, "toZidList", toZidList);
			PutOptional(request, "channel", channel);
			PutOptional(request, "sendKey", sendKey);
			WriteOverrideKeys(request, overrideKey1, overrideKey2, overrideKey3, overrideKey4, overrideKey5);
			PutTime(request, "overrideFromTime", overrideFromTime);
			PutOptional(request, "overrideExternalSendId", overrideExternalSendId);
			WriteOverrideTaxonomy(request, overrideTaxonomy);
			PutClientId(request, "overrideToClientId", overrideToClientId);
			PutOptional(request, "overrideToGameId", overrideToGameId);
			PutSnid(request, "overrideToSnid", overrideToSnid);
			PutOptional(request, "status", status);
		}

		/// <summary>
		/// sendKey is required; up to three click types and the primary sender's network and zid
		/// are optional.
		/// </summary>
		public static void WriteMessageClickSendKey(JsonFragment request, string sendKey, string clickType1, string clickType2, string clickType3, Snid? sendPrimarySnid, Zid? sendPrimaryZid)
		{
			request.Put("sendKey", sendKey);
			PutOptional(request, "clickType1", clickType1);
			PutOptional(request, "clickType2", clickType2);
			PutOptional(request, "clickType3", clickType3);
			PutSnid(request, "sendPrimarySnid", sendPrimarySnid);
			PutZid(request, "sendPrimaryZid", sendPrimaryZid);
		}

		/// <summary>
		/// Unlike in WriteMessageClickSendKey, sendKey goes through PutOptional here, so a null one
		/// is simply omitted, as are any unset override and click fields.
		/// </summary>
		public static void WriteMessageClick(JsonFragment request, string sendKey, string overrideChannel, string overrideKey1, string overrideKey2, string overrideKey3, string overrideKey4, string overrideKey5, string clickType1, string clickType2, string clickType3, Taxonomy overrideTaxonomy, int? overrideExternalSendId, Snid? overrideFromSnid, Zid? overrideFromZid, Snid? sendPrimarySnid, Zid? sendPrimaryZid)
		{
			PutOptional(request, "sendKey", sendKey);
			PutOptional(request, "overrideChannel", overrideChannel);
			WriteOverrideKeys(request, overrideKey1, overrideKey2, overrideKey3, overrideKey4, overrideKey5);
			PutOptional(request, "clickType1", clickType1);
			PutOptional(request, "clickType2", clickType2);
			PutOptional(request, "clickType3", clickType3);
			WriteOverrideTaxonomy(request, overrideTaxonomy);
			PutOptional(request, "overrideExternalSendId", overrideExternalSendId);
			PutSnid(request, "overrideFromSnid", overrideFromSnid);
			PutZid(request, "overrideFromZid", overrideFromZid);
			PutSnid(request, "sendPrimarySnid", sendPrimarySnid);
			PutZid(request, "sendPrimaryZid", sendPrimaryZid);
		}

		/// <summary>
		/// action is required; the target zid list, taxonomy, sampling and target fields are
		/// optional. Example: a targetZidList of two zids writes a list of two strings, and a null
		/// targetSnid leaves that key out.
		/// </summary>
		public static void WriteSocial(JsonFragment request, string action, Zid[] targetZidList, Taxonomy taxonomy, string actionObject, int? amount, string attribute1, bool? sampleByUser, double? sampleRate, ClientId? targetClientId, int? targetGameId, Snid? targetSnid)
		{
			request.Put("action", action);
			PutZids(request, "targetZidList", targetZidList);
			WriteTaxonomy(request, taxonomy);
			PutOptional(request, "actionObject", actionObject);
			PutOptional(request, "amount", amount);
			PutOptional(request, "attribute1", attribute1);
			WriteSampling(request, sampleByUser, sampleRate);
			PutClientId(request, "targetClientId", targetClientId);
			PutOptional(request, "targetGameId", targetGameId);
			PutSnid(request, "targetSnid", targetSnid);
		}

		/// <summary>
		/// Purchase and use share the goods fields through WriteGoods, then each adds its own keys:
		/// itemCode and imageUrl here, useType in WriteGoodsUse.
		/// </summary>
		public static void WriteGoodsPurchase(JsonFragment request, string goodsName, GoodsType goodsType, GoodsSubtype goodsSubtype, Taxonomy taxonomy, double? amount1, double? totalAmount, string currency1, string currency2, string currency3, string currency4, string currencyFlow, double? value1, double? value2, double? value3, double? value4, double? paidAmount, double? paidBalance, double? freeAmount, double? freeBalance, double? sampleRate, string itemCode, string imageUrl)
		{
			WriteGoods(request, goodsName, goodsType, goodsSubtype, taxonomy, amount1, totalAmount, currency1, currency2, currency3, currency4, currencyFlow, value1, value2, value3, value4, paidAmount, paidBalance, freeAmount, freeBalance, sampleRate);
			PutOptional(request, "itemCode", itemCode);
			PutOptional(request, "imageUrl", imageUrl);
		}

		public static void WriteGoodsUse(JsonFragment request, string goodsName, GoodsType goodsType, GoodsSubtype goodsSubtype, Taxonomy taxonomy, double? amount1, double? totalAmount, string currency1, string currency2, string currency3, string currency4, string currencyFlow, double? value1, double? value2, double? value3, double? value4, double? paidAmount, double? paidBalance, double? freeAmount, double? freeBalance, double? sampleRate, string useType)
		{
			WriteGoods(request, goodsName, goodsType, goodsSubtype, taxonomy, amount1, totalAmount, currency1, currency2, currency3, currency4, currencyFlow, value1, value2, value3, value4, paidAmount, paidBalance, freeAmount, freeBalance, sampleRate);
			PutOptional(request, "useType", useType);
		}

		/// <summary>
		/// amount1 is a required double and is always written; the other amounts, the currencies
		/// and currencyFlow are optional.
		/// </summary>
		public static void WriteEconomy(JsonFragment request, double amount1, string currency1, Taxonomy taxonomy, string currency2, string currency3, string currency4, string currencyFlow, double? amount2, double? amount3, double? amount4, double? totalAmount)
		{
			request.Put("amount1", amount1);
			PutOptional(request, "currency1", currency1);
			WriteTaxonomy(request, taxonomy);
			PutOptional(request, "currency2", currency2);
			PutOptional(request, "currency3", currency3);
			PutOptional(request, "currency4", currency4);
			PutOptional(request, "currencyFlow", currencyFlow);
			PutOptional(request, "amount2", amount2);
			PutOptional(request, "amount3", amount3);
			PutOptional(request, "amount4", amount4);
			PutOptional(request, "totalAmount", totalAmount);
		}

		/// <summary>
		/// amount1 is a required int here, and provider goes as its report key. kingdom and phylum
		/// are plain strings written under the same keys WriteTaxonomy uses, without a Taxonomy
		/// object.
		/// </summary>
		public static void WritePayment(JsonFragment request, int amount1, string currency1, Provider provider, string transId, string status, string kingdom, string phylum, int? amount2)
		{
			request.Put("amount1", amount1);
			PutOptional(request, "currency1", currency1);
			request.Put("provider", provider.StringValue());
			PutOptional(request, "transId", transId);
			PutOptional(request, "status", status);
			PutOptional(request, "kingdom", kingdom);
			PutOptional(request, "phylum", phylum);
			PutOptional(request, "amount2", amount2);
		}

		/// <summary>
		/// userAgent is required; browser, version, os and locale are optional.
		/// </summary>
		public static void WriteUserAgent(JsonFragment request, string userAgent, string browser, string version, string os, string locale)
		{
			request.Put("userAgent", userAgent);
			PutOptional(request, "browser", browser);
			PutOptional(request, "version", version);
			PutOptional(request, "os", os);
			PutOptional(request, "locale", locale);
		}

		/// <summary>
		/// goodsName, goodsType and goodsSubtype are always written, the two enums as report keys;
		/// every numeric and currency field is optional.
		/// </summary>
		private static void WriteGoods(JsonFragment request, string goodsName, GoodsType goodsType, GoodsSubtype goodsSubtype, Taxonomy taxonomy, double? amount1, double? totalAmount, string currency1, string currency2, string currency3, string currency4, string currencyFlow, double? value1, double? value2, double? value3, double? value4, double? paidAmount, double? paidBalance, double? freeAmount, double? freeBalance, double? sampleRate)
		{
			request.Put("goodsName", goodsName);
			request.Put("goodsType", goodsType.StringValue());
			request.Put("goodsSubtype", goodsSubtype.StringValue());
			WriteTaxonomy(request, taxonomy);
			PutOptional(request, "amount1", amount1);
			PutOptional(request, "totalAmount", totalAmount);
			PutOptional(request, "currency1", currency1);
			PutOptional(request, "currency2", currency2);
			PutOptional(request, "currency3", currency3);
			PutOptional(request, "currency4", currency4);
			PutOptional(request, "currencyFlow", currencyFlow);
			PutOptional(request, "value1", value1);
			PutOptional(request, "value2", value2);
			PutOptional(request, "value3", value3);
			PutOptional(request, "value4", value4);
			PutOptional(request, "paidAmount", paidAmount);
			PutOptional(request, "paidBalance", paidBalance);
			PutOptional(request, "freeAmount", freeAmount);
			PutOptional(request, "freeBalance", freeBalance);
			// sampleRate is written on its own here rather than through WriteSampling, so goods
			// calls carry no sampleByUser key.
			PutOptional(request, "sampleRate", sampleRate);
		}

		/// <summary>
		/// Writes each taxonomy level that is set, and nothing for a null taxonomy. Example:
		/// Kingdom "purchase" and Phylum "started" with the other levels null give only kingdom and
		/// phylum.
		/// </summary>
		private static void WriteTaxonomy(JsonFragment request, Taxonomy taxonomy)
		{
			if (taxonomy == null)
			{
				return;
			}
			PutOptional(request, "kingdom", taxonomy.Kingdom);
			PutOptional(request, "phylum", taxonomy.Phylum);
			PutOptional(request, "class", taxonomy.Class);
			PutOptional(request, "family", taxonomy.Family);
			PutOptional(request, "genus", taxonomy.Genus);
		}

		/// <summary>
		/// Writes the same levels as WriteTaxonomy under override-prefixed keys; the rebuild,
		/// message and message-click writers use it.
		/// </summary>
		private static void WriteOverrideTaxonomy(JsonFragment request, Taxonomy taxonomy)
		{
			if (taxonomy == null)
			{
				return;
			}
			PutOptional(request, "overrideKingdom", taxonomy.Kingdom);
			PutOptional(request, "overridePhylum", taxonomy.Phylum);
			PutOptional(request, "overrideClass", taxonomy.Class);
			PutOptional(request, "overrideFamily", taxonomy.Family);
			PutOptional(request, "overrideGenus", taxonomy.Genus);
		}

		/// <summary>
		/// Writes each override key only when it is non-null. A gap such as key2 null with key3 set
		/// leaves overrideKey2 out and keeps overrideKey3.
		/// </summary>
		private static void WriteOverrideKeys(JsonFragment request, string key1, string key2, string key3, string key4, string key5)
		{
			PutOptional(request, "overrideKey1", key1);
			PutOptional(request, "overrideKey2", key2);
			PutOptional(request, "overrideKey3", key3);
			PutOptional(request, "overrideKey4", key4);
			PutOptional(request, "overrideKey5", key5);
		}

		/// <summary>
		/// The two sampling fields are independent: sampleByUser false is written, and so is a
		/// sampleRate of 0.0, since only null is skipped.
		/// </summary>
		private static void WriteSampling(JsonFragment request, bool? sampleByUser, double? sampleRate)
		{
			PutOptional(request, "sampleByUser", sampleByUser);
			PutOptional(request, "sampleRate", sampleRate);
		}

		/// <summary>
		/// Taking object boxes the argument, and a nullable value type with no value boxes to null.
		/// A null int? and a null string are therefore skipped by the same check. Example: a value
		/// of 5 is boxed and written as 5.
		/// </summary>
		private static void PutOptional(JsonFragment request, string key, object value)
		{
			if (value != null)
			{
				request.Put(key, value);
			}
		}

		/// <summary>
		/// Converts the time with TimeUtil.DateTimeToTimestamp; a null time writes no key.
		/// </summary>
		private static void PutTime(JsonFragment request, string key, DateTime? time)
		{
			if (time != null)
			{
				request.Put(key, TimeUtil.DateTimeToTimestamp(time.Value));
			}
		}

		/// <summary>
		/// Zids are written as their ToString text rather than as numbers.
		/// </summary>
		private static void PutZid(JsonFragment request, string key, Zid? zid)
		{
			if (zid != null)
			{
				request.Put(key, zid.Value.ToString());
			}
		}

		/// <summary>
		/// The network is written as the int that its explicit conversion gives.
		/// </summary>
		private static void PutSnid(JsonFragment request, string key, Snid? snid)
		{
			if (snid != null)
			{
				request.Put(key, (int)snid.Value);
			}
		}

		/// <summary>
		/// Works like PutSnid: the client id goes as the int its conversion gives, and null is
		/// skipped.
		/// </summary>
		private static void PutClientId(JsonFragment request, string key, ClientId? clientId)
		{
			if (clientId != null)
			{
				request.Put(key, (int)clientId.Value);
			}
		}

		/// <summary>
		/// A null array writes no key; an empty array writes an empty list.
		/// </summary>
		private static void PutZids(JsonFragment request, string key, Zid[] zids)
		{
			if (zids == null)
			{
				return;
			}
			// The capacity matches the array length. The zids keep their order, each one written
			// as its ToString text.
			var list = new List<string>(zids.Length);
			foreach (var zid in zids)
			{
				list.Add(zid.ToString());
			}
			request.Put(key, list);
		}
	}
}
