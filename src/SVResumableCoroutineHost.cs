/*
 * Runs nested enumerator coroutines without a MonoBehaviour. Each started coroutine gets its own
 * stack, and a yielded IEnumerator is pushed and run to completion before its parent resumes.
 * StartCoroutine pumps a new stack once at once and keeps it only if unfinished; Update must then
 * be called every frame to pump the kept stacks.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

// A class that mimics the behavior of MonoBehaviour StartCoroutine(). Allows starting a coroutine from
// outside of our MonoBehaviours.
public class SVResumableCoroutineHost {
    List<Stack<IEnumerator>> coroutineStacks = new List<Stack<IEnumerator>>();
    
    public void Update() {
        // i holds the starting count, so stacks added by coroutines during this pass wait until
        // the next Update.
        for (int i = coroutineStacks.Count, j = 0; j < i; ++j) {
            Stack<IEnumerator> stack = coroutineStacks[j];
            if (!PumpCoroutineStack(stack)) {
                coroutineStacks.RemoveAt(j);
                --j;
                --i;
            }
        }
    }
    
    bool PumpCoroutineStack(Stack<IEnumerator> stack) {
        while (stack.Count > 0) {
            IEnumerator coroutine = stack.Peek();
            if (!coroutine.MoveNext()) {
                stack.Pop();
            } else {
                if (coroutine.Current is YieldInstruction) {
                    // Not supported
                }
                
                IEnumerator nextCoroutine = coroutine.Current as IEnumerator;
                if (nextCoroutine != null) {
                    stack.Push(nextCoroutine);
                } else {
                    break;
                }
            }
        }
        
        // True means the top coroutine yielded a non-enumerator value, such as null, and waits for
        // the next pump.
        return stack.Count > 0;
    }
    
    public void StartCoroutine(IEnumerator coroutine) {
        Stack<IEnumerator> stack = new Stack<IEnumerator>();
        stack.Push(coroutine);
        
        if (PumpCoroutineStack(stack)) {
            coroutineStacks.Add(stack);
        }
    }
    
    public IEnumerator WaitForSeconds(float seconds) {
        while (seconds > 0) {
            // Subtracts one frame's time per pump until the total reaches the requested seconds.
            seconds -= Time.deltaTime;
            yield return null;
        }
    }
}
