/*
 * A small callback-based promise: each instance starts Pending and settles once, either by Resolve
 * with a value or by Reject with an exception; a second settle throws. Then, Catch and Done
 * register handlers through ActionHandlers. ActionHandlers runs them at once on an already settled
 * promise, or queues them until Resolve or Reject runs the queue in order. Then and Catch each
 * return a new promise that settles after their handler, which lets calls chain and pass values or
 * errors down. Static helpers build promises from coroutines, combine them with All and Sequence,
 * and offer enumerators that wait for settlement.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace DalnoNor.Framework
{

	public class SimplePromise
	{
	    public enum SimplePromiseState
	    {
	        Pending,
	        Resolved,
	        Rejected
	    }
	    
	    public struct ResolveHandler
	    {
	        public Action<object> Callback;
	    }

	    public struct RejectHandler
	    {
	        public Action<Exception> Callback;
	    }

	    public SimplePromise()
	    {
	        CurrentState = SimplePromiseState.Pending;
	    }

	    /// <summary>
	    /// The resolver runs synchronously inside the constructor and receives this promise's
	    /// Resolve and Reject as callbacks. It may call one of them at once or keep them for later.
	    /// </summary>
	    public SimplePromise(Action<Action<object>, Action<Exception>> resolver)
	    {
	        CurrentState = SimplePromiseState.Pending;

	        resolver(value => Resolve(value), ex => Reject(ex));
	    }

	    /// <summary>
	    /// The coroutine runs on CoroutineHelper.Instance and checks the condition once per frame.
	    /// It resolves with null on the first check that returns true.
	    /// </summary>
	    public static SimplePromise Coroutine(Func<bool> yieldAction)
	    {
	        return new SimplePromise( (resolve, reject) =>
	                                     {
	                                         CoroutineHelper.Instance.StartCoroutine(YieldWorker(yieldAction, resolve));   
	                                     });
	    }

	    static System.Collections.IEnumerator YieldWorker(Func<bool> action, Action<object> resolve)
	    {
	        while (!action())
	        {
	            yield return null;
	        }

	        resolve(null);
	    }

	    /// <summary>
	    /// Waits frame by frame while the promise is Pending. A rejected promise ends the wait just
	    /// as a resolved one does.
	    /// </summary>
	    public static System.Collections.IEnumerator YieldOn(SimplePromise promise)
	    {
	        while (promise.CurrentState == SimplePromiseState.Pending)
	        {
	            yield return null;
	        }
	    }

	    /// <summary>
	    /// Runs the given enumerator as a nested coroutine and resolves with null once it finishes;
	    /// no path rejects the result.
	    /// </summary>
	    public static SimplePromise WaitFor(System.Collections.IEnumerator yieldAction)
	    {
	        SimplePromise resultPromise = new SimplePromise();
	        CoroutineHelper.Instance.StartCoroutine(WaitForWorker(yieldAction, resultPromise));
	        return resultPromise;
	    }

	    static System.Collections.IEnumerator WaitForWorker(System.Collections.IEnumerator action, SimplePromise promise)
	    {
	        yield return action;
	        promise.Resolve(null);
	    }

		/// <summary>
		/// A settled promise calls the handler now with the stored value or exception, while a
		/// pending one stores the handlers. A null reject handler is neither called nor stored, so
		/// a rejection passes over it.
		/// </summary>
		void ActionHandlers(SimplePromise resultPromise, Action<object> resolveHandler, Action<Exception> rejectHandler)
	    {
	        if (CurrentState == SimplePromiseState.Resolved)
	        {
	            resolveHandler(resolveValue);
	        }
	        else if (CurrentState == SimplePromiseState.Rejected)
	        {
	            if (rejectHandler != null)
	            {
	                rejectHandler(rejectionException);
	            }
	        }
	        else
	        {
	            if (pendingResolveHandlers == null)
	            {
	                pendingResolveHandlers = new List<ResolveHandler>();
	            }

	            pendingResolveHandlers.Add(new ResolveHandler { Callback = resolveHandler });

	            if (pendingRejectHandlers == null)
	            {
	                pendingRejectHandlers = new List<RejectHandler>();
	            }

	            if (rejectHandler != null)
	            {
	                pendingRejectHandlers.Add(new RejectHandler { Callback = rejectHandler });
	            }

	        }
	    }

	    /// <summary>
	    /// The value and state are stored before handlers run, so a handler that adds further
	    /// handlers to this promise gets them run at once. Both lists are then dropped, since a
	    /// resolved promise never needs its reject handlers.
	    /// </summary>
	    public void Resolve(object value = null)
	    {
	        if (CurrentState != SimplePromiseState.Pending)
	        {
	            throw new System.ApplicationException("Attempt to resolve a promise that is already in state: " + CurrentState);
	        }

	        resolveValue = value; 
	        CurrentState = SimplePromiseState.Resolved;

	        if (pendingResolveHandlers != null)
	        {
	            for (int i = 0; i < pendingResolveHandlers.Count; i++)
	            {
	                pendingResolveHandlers[i].Callback(value);
	            }

	            pendingResolveHandlers = null;          // Release references
	        }

	        pendingRejectHandlers = null;     // Release references
	    }

	    public void Reject(Exception ex)
	    {
	        if (CurrentState != SimplePromiseState.Pending)
	        {
	            throw new System.ApplicationException("Attempt to reject a promise that is already in state: " + CurrentState);
	        }

	        rejectionException = ex;
	        CurrentState = SimplePromiseState.Rejected;

	        if (pendingRejectHandlers != null)
	        {
	            for (int i = 0; i < pendingRejectHandlers.Count; i++)
	            {
	                pendingRejectHandlers[i].Callback(ex);
	            }

	            pendingRejectHandlers = null;          // Release references
	        }

	        pendingResolveHandlers = null;     // Release references
	    }

	    /// <summary>
	    /// Values pass through unchanged. On rejection, onRejected runs and the returned promise is
	    /// still rejected with the same exception, so later handlers in the chain see the error
	    /// too.
	    /// </summary>
	    public SimplePromise Catch(Action<Exception> onRejected)
	    {
	        SimplePromise resultPromise = new SimplePromise();
	        Action<object> resolveHandler = v => { resultPromise.Resolve(v); };

	        Action<Exception> rejectHandler =
	            ex =>
	                {
	                    onRejected(ex);
	                    resultPromise.Reject(ex);	                    
	                };

	        ActionHandlers(resultPromise, resolveHandler, rejectHandler);
	        return resultPromise;
	    }

	    public SimplePromise Then(Action<object> onResolved)
	    {
	        return Then(onResolved, null);
	    }

	    /// <summary>
	    /// onResolved runs before the returned promise resolves with the same value, so a chain of
	    /// these passes one value along. An exception thrown by onResolved is not caught here.
	    /// </summary>
	    public SimplePromise Then(Action<object> onResolved, Action<Exception> onReject)
	    {
	        SimplePromise resultPromise = new SimplePromise();
	        Action<object> resolveHandler = v =>
	                                         	{
	                                                if (onResolved != null)
	                                                {
	                                                    onResolved(v);
	                                                }
	                                                resultPromise.Resolve(v);
	                                            };

	        Action<Exception> rejectHandler = 
	            ex =>
	                {
	                    if(onReject != null)
	                    {   
	                        onReject(ex);
	                    }

	                    resultPromise.Reject(ex);
	                };

	        ActionHandlers(resultPromise, resolveHandler, rejectHandler);
	        return resultPromise;
	    }

	    public SimplePromise Then(Func<object, SimplePromise> onResolved)
	    {
	        return Then(onResolved, null);
	    }

	    /// <summary>
	    /// When onResolved returns a promise, the returned promise waits for it and settles with
	    /// its value or exception, which chains asynchronous steps. Without onResolved, it resolves
	    /// with null, not with the incoming value.
	    /// </summary>
	    public SimplePromise Then(Func<object, SimplePromise> onResolved, Action<Exception> onReject)
	    {
	        SimplePromise resultPromise = new SimplePromise();
	        Action<object> resolveHandler = delegate(object v)
	        {
	            if (onResolved != null)
	            {
	                onResolved(v)
	                    .Then(v2 => resultPromise.Resolve(v2),
	                          ex => resultPromise.Reject(ex))
	                    .Done();
	            }
	            else
	            {
	                resultPromise.Resolve(null);
	            }
	        };


	        Action<Exception> rejectHandler =
	            ex =>
	            {
	                if (onReject != null)
	                {
	                    onReject(ex);
	                }

	                resultPromise.Reject(ex);
	            };

	        ActionHandlers(resultPromise, resolveHandler, rejectHandler);
	        return resultPromise;
	    }

	    /// <summary>
	    /// Attaches a resolve handler that does nothing and no reject handler, so a rejection
	    /// reaching Done calls nothing. It ends a chain whose result is not needed.
	    /// </summary>
	    public void Done()
	    {
	        SimplePromise resultPromise = new SimplePromise();
	        Action<object> resolveHandler = value => { return; };

	        ActionHandlers(resultPromise, resolveHandler, null);
	    }

	    /// <summary>
	    /// The value and exception are kept so that handlers added after settlement can still
	    /// receive them.
	    /// </summary>
	    object resolveValue;
	    Exception rejectionException;

	    /// <summary>
	    /// Each list is created on the first pending registration and set to null after settlement.
	    /// </summary>
	    List<ResolveHandler> pendingResolveHandlers;
	    List<RejectHandler> pendingRejectHandlers;

	    /// <summary>
	    /// A public field, so code outside can read and also write the state directly.
	    /// </summary>
	    public SimplePromiseState CurrentState;


	    public static SimplePromise Resolved(object promisedValue = null)
	    {
	        SimplePromise promise = new SimplePromise();
	        promise.Resolve(promisedValue);
	        return promise;
	    }

	    public static SimplePromise Rejected(Exception ex)
	    {
	        SimplePromise promise = new SimplePromise();
	        promise.Reject(ex);
	        return promise;
	    }

	    public static System.Collections.IEnumerator YieldAll(params SimplePromise[] promises)
	    {
	        return YieldAll((IEnumerable<SimplePromise>)promises);
	    }

	    /// <summary>
	    /// Walks the promises in order, waiting on each until it leaves Pending. As they run side
	    /// by side, the total wait ends when the slowest one settles, whether it resolved or
	    /// rejected.
	    /// </summary>
	    public static System.Collections.IEnumerator YieldAll(IEnumerable<SimplePromise> promises)
	    {
	        foreach (SimplePromise promise in promises)
	        {
	            while (promise.CurrentState == SimplePromiseState.Pending)
	            {
	                yield return null;
	            }
	        }
	    }

	    /// <summary>
	    /// Empty input resolves at once with null, not an empty array. Otherwise result i goes into
	    /// results[i] whatever order the promises finish in, and the array is resolved when the
	    /// count reaches zero. The first rejection rejects the result, and the state check stops
	    /// later rejections from throwing.
	    /// </summary>
	    public static SimplePromise All(IEnumerable<SimplePromise> promises)
	    {
	        SimplePromise[] enumerable = promises.ToArray();
	        if (enumerable.Length == 0)
	        {
	            return SimplePromise.Resolved();
	        }

	        int remainingCount = enumerable.Length;
	        object[] results = new object[remainingCount];
	        SimplePromise resultPromise = new SimplePromise();

	        for (int i = 0; i < enumerable.Length; i++)
	        {
	            var promise = enumerable[i];
	            // Copies i so each lambda captures its own slot. The for variable is shared by all
	            // iterations, so by the time callbacks run it would equal Length.
	            int index = i;
	            // Catch comes first so a resolved value passes through it to Then. A rejection
	            // runs the guard and then skips Then's handler, leaving the count unchanged.
	            // Example: with three inputs finishing in order 2, 0, 1, remainingCount goes 3, 2,
	            // 1, 0, and the array resolves on the third call with results in input order.
	            promise.Catch(ex => { if(resultPromise.CurrentState == SimplePromiseState.Pending) {resultPromise.Reject(ex); } })
	                .Then(result =>
	                          {
	                              results[index] = result;
	                              remainingCount--;
	                              if (remainingCount <= 0)
	                              {
	                                  resultPromise.Resolve(results);
	                              }
	                          })
	                .Done();
	        }

	        return resultPromise;
	    }

	    /// <summary>
	    /// Runs the factories one at a time, starting each only after the previous promise
	    /// resolves. Values are dropped, and the result resolves with null after the last step, or
	    /// at once for an empty list. A rejection rejects the result and stops the chain, because
	    /// next is not called.
	    /// </summary>
	    public static SimplePromise Sequence(List<Func<SimplePromise>> promises)
	    {
	        SimplePromise resultPromise = new SimplePromise();

	        int index = -1;
	        // Assigned null first so the lambda below can call itself. index starts at -1 because
	        // next increments before use, so the first call reads element 0.
	        Action next = null;
	        
	        next = 
	            () =>
	                {
	                    index++;
	                    if (index >= promises.Count)
	                    {
	                        resultPromise.Resolve();
	                        return;
	                    }

	                    promises[index]()
	                        .Catch(ex => { if (resultPromise.CurrentState == SimplePromiseState.Pending) 
	                    {   resultPromise.Reject(ex); } })
	                        .Then(v => next())
	                        .Done();
	                };

	        next();
	        return resultPromise;
	    }
	}
}
