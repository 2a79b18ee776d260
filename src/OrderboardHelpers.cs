/*
 * Builds expression token streams in reverse Polish notation (operands first, then the operator or
 * call) and picks weighted random indices. CreateLevelRpn and CreateNumOrderRpn recurse over
 * parallel arrays with car/cdr, nesting one "if" call per threshold. Each if is built from Rpn
 * literals, RpnFunc calls and RpnOperator comparisons. ConvertToProtoExpression wraps a finished
 * stream.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public static class OrderboardHelpers{
	public static int GetRandomWeightedIndexFromArray(int[] array, int total = -1){
		if(total <= 0){
			total = 0;
			for(int i =0; i < array.Length;++i){
					total += array[i];
			}
		}
		// The total is only summed when the caller passes zero or less; a supplied total is used
		// as given, and any roll past the earlier weights lands on the last index.
		int weightedIndex = UnityEngine.Random.Range(0, total);

		int testWeighted = weightedIndex;

		int returnIndex = array.Length - 1;
		
		// The last element is never tested; it is the fallback. With weights [2,0,3] and a roll of
		// 0 to 4, rolls 0 and 1 give index 0, and rolls 2 to 4 give index 2.
		for(int i = 0; i < array.Length - 1;++i){
			if(array[i] > 0){
				testWeighted = testWeighted - array[i];
				if(testWeighted < 0 ){
					returnIndex = i;
					break;
				}
			}
		}

		return returnIndex;
	}

	public static ProtoExpression ConvertToProtoExpression(string[] stream){
		return new ProtoExpression(){
				rpnStream = stream
		};
	}
	
	
	
	
	
    #region ExpressionRPNHelpers
    private static T car<T>(T[] arr)
    {
        return arr [0];
    }
    /// <summary>
    /// Returns a new array without the first element, leaving the input unchanged.
    /// </summary>
    private static T[] cdr<T>(T[] arr)
    {
        List<T> cdrList = new List<T>(arr);
        cdrList.RemoveAt(0);
        return cdrList.ToArray();
    }

    #region RpnCheckHelpers

    private static string[] RpnLessLevelCheck(int level)
    {
        return RpnOperator("<", RpnFunc("getLevel"), Rpn(level));
    }
    private static string[] RpnAtLeastLevelCheck(int level)
    {
        return RpnOperator(">=", RpnFunc("getLevel"), Rpn(level));
    }

    #endregion

    /// <summary>
    /// For levels [5,10] and options [a,b], this yields getLevel&lt;5 ? a : (getLevel&lt;10 ? b :
    /// default). Options needs at least as many entries as levels.
    /// </summary>
    private static string[] CreateLevelRpn(int[] levels, object[] options, object defaultOption)
    {
        
        string[] check = RpnLessLevelCheck(car (levels));
        if (levels.Length == 1) {
            return RpnIf (check, Rpn (car (options)), Rpn (defaultOption));
        } else {
            return RpnIf (check, Rpn (car (options)), CreateLevelRpn (cdr (levels), cdr (options), defaultOption));
        }
    }
    private static string[] CreateNumOrderRpn(string orderboard, string schema, int[] nums, object[] options, object defaultOption)
    {
        
        string[] check = RpnOperator("<", RpnFunc("NumCurrentOrdersFromSchema", Rpn(orderboard), Rpn(schema)), Rpn(car(nums)));
        if(nums.Length == 1){
            return RpnIf(check, Rpn(car(options)), Rpn(defaultOption));
        }
        else{
            return RpnIf(check, Rpn(car(options)), CreateNumOrderRpn(orderboard, schema, cdr(nums), cdr(options), defaultOption));
        }
    }

    private static string[] Rpn(object s){
        string[] rpn;
        if(s is string){
            // String literals are marked by a leading single quote.
            rpn = new string[]{'\''+s.ToString()};
        }
        else if (s is int && (int)s < 0 ){
            // A negative int becomes a subtraction from zero, so -3 gives "0","3","-".
            rpn = new string[]{"0",((int)s* -1).ToString(), "-"};
        }
        else{
            rpn = new string[]{s.ToString()};
        }

        return rpn;
    }

    private static string[] RpnIf(string[] check, string[] ifTrue, string[] ifFalse)
    {
        return RpnFunc("if",check, ifTrue, ifFalse);
    }

    private static string[] RpnFunc(string funcName, params string[][] funcParams)
    {
        List<string> ret = new List<string>();

        for(int i = 0; i < funcParams.Length; ++i)
        {
            ret.AddRange(funcParams[i]);
        }

        // A call is laid out as its arguments, then the argument count, the name and "()". For
        // example, RpnFunc("getLevel") gives "0","getLevel","()".
        ret.Add(funcParams.Length.ToString());
        ret.Add(funcName);
        ret.Add("()");
        return ret.ToArray();
    }

    private static string[] RpnOperator(string operatorName, params string[][] operatorParams)
    {
        List<string> ret = new List<string>();

        for (int i = 0; i < operatorParams.Length; ++i)
        {
            ret.AddRange(operatorParams[i]);
        }

        ret.Add(operatorName);
        
        return ret.ToArray();
    }
    #endregion
	
}
