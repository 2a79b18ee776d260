/*
 * Disposable trading search that supplies query params, collects offers, chains through Next, and
 * reports success, failure and completion.
 */
using System;
using System.Collections.Generic;

public interface ITradingSearch : IDisposable
{
	string QueryId { get; }

	Dictionary<string, object> GetParams();
	void ProcessResult(TradingOffer offer);
	void SetNewNumSearch(int newNum);
	ITradingSearch Next();
	void OnSuccess();
	void OnFailure();
	bool IsComplete();
	List<TradingOffer> GetResults();
}
