/*
 * Configures an experiment as a ProtoData subtype registered under tag 131. It holds
 * comma-separated lists of variants and variables, a default value, a guild flag and value
 * validators. Membership checks split the lists on commas and look for an exact match, and an
 * empty list accepts any name. Each ValueValidator applies only to the variants and variables it
 * lists and evaluates its expression against the experiment, variant, variable and value.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

[ProtoEosExperimentValidator]
[ProtoDerivedFromData(131, typeof(ProtoData))]
[ProtoContract]
public class ProtoEosExperiment : ProtoData
{
	public const char SEPARATOR = ',';
	public const string HOLDOUT_VARIANT_NAME = "holdout";

	[ProtoMember(3, IsRequired = false)]
	public string variants;

	[ProtoMember(4, IsRequired = false)]
	public string variables;

	[ProtoMember(5, IsRequired = false)]
	public ValueValidator[] validators;

	[ProtoMember(6, IsRequired = false)]
	public bool isGuild;

	[ProtoMember(2, IsRequired = false)]
	public string defaultValue { get; set; }

	/// <summary>
	/// With variants "a,b", "b" is accepted, "c" is rejected and "holdout" is accepted even though
	/// it is not listed. Split does not trim, so "a, b" yields " b" and "b" would not match.
	/// </summary>
	public bool isValidVariant(string variant)
	{
		if (string.IsNullOrEmpty(variants))
		{
			return true;
		}
		string[] variantList = variants.Split(SEPARATOR);
		return Array.IndexOf(variantList, variant) >= 0 || variant == HOLDOUT_VARIANT_NAME;
	}

	/// <summary>
	/// Unlike isValidVariant, no name is accepted here unless it is listed.
	/// </summary>
	public bool isValidVariable(string variable)
	{
		if (string.IsNullOrEmpty(variables))
		{
			return true;
		}
		string[] variableList = variables.Split(SEPARATOR);
		return Array.IndexOf(variableList, variable) >= 0;
	}

	[ProtoContract]
	public class ValueValidator
	{
		[ProtoMember(1, IsRequired = false)]
		public string variants;

		[ProtoMember(2, IsRequired = false)]
		public string variables;

		[ProtoMember(3, IsRequired = false)]
		public ProtoExpression validator;

		/// <summary>
		/// Here "holdout" gets no special case: it matches only when listed or when variants is
		/// empty.
		/// </summary>
		public bool matchesVariant(string variant)
		{
			if (string.IsNullOrEmpty(variants))
			{
				return true;
			}
			string[] variantList = variants.Split(SEPARATOR);
			return Array.IndexOf(variantList, variant) >= 0;
		}

		public bool matchesVariable(string variable)
		{
			if (string.IsNullOrEmpty(variables))
			{
				return true;
			}
			string[] variableList = variables.Split(SEPARATOR);
			return Array.IndexOf(variableList, variable) >= 0;
		}

		public bool matches(string variant, string variable)
		{
			return matchesVariant(variant) && matchesVariable(variable);
		}

		/// <summary>
		/// The validator expression can read the four names experiment, variant, variable and
		/// value, all as strings. False is passed as the default result.
		/// </summary>
		public bool evaluate(string experiment, string variant, string variable, string value)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters["experiment"] = experiment;
			parameters["variant"] = variant;
			parameters["variable"] = variable;
			parameters["value"] = value;
			ProtoExpressionEvalContext context = new ProtoExpressionEvalContext(false, parameters);
			return ProtoExpressionExtensions.EvaluateOrDefault(validator, false, context);
		}
	}
}
