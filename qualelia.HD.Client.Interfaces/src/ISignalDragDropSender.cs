/*
 * Pairs drag-over and drop events, each with a response method that takes a sender and plain
 * EventArgs.
 */
using System;


namespace qualelia.HD.Client.Interfaces
{
    public interface ISignalDragDropSender
    {
            void OnDragoverResponse(object sender, System.EventArgs drgevent);

            event System.EventHandler OnDragOverHandler;

            void OnDragDropResponse(object sender, System.EventArgs drgevent);

            event System.EventHandler OnDragDropHandler;
    }

}
