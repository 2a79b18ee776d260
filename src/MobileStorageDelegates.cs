/*
 * Storage operation callbacks: failures get a code and description, successes a list and a
 * response dictionary.
 */
using System.Collections.Generic;


public delegate void MobileStorageOpErrorHandler(string errorCode, string errorDescription);
public delegate void MobileStorageOpSuccessHandler(List<string> zids, Dictionary<string, object> responseData);
