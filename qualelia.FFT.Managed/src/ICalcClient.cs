/*
 * Declares the result callback plus a client contract: a synchronizing invoker and result and
 * waiting-for-input callbacks.
 */
using System;

namespace qualelia.FFT.Managed
{
    public delegate void ResultAvailableHandler(FFTResult result);

    public interface ICalcClient
    {
        System.ComponentModel.ISynchronizeInvoke Invoker { get; }
        ResultAvailableHandler ResultAvailable { get; }        
        EventHandler WaitingForInput { get; }
    }    
}
