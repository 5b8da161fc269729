/*
 * Buffers incoming spoke packets in a TsQueue named "PPI", set up with an MTA apartment and
 * above-normal thread priority, and passes each dequeued packet on to the handler given at
 * construction.
 */
namespace Torrimex.Navsuite.SharedLocalModules
{
    using Torrimex.Toolkit.Collections;

    public class SpokePacketBuffer
    {
        private const int MaxPacketsInBuffer = 128;
        private const int Skip = 16;

        private TsQueue _Queue;
        private TsQueue.ItemDequeuedEventHandler _Handler;

        public SpokePacketBuffer(int size, TsQueue.ItemDequeuedEventHandler handler)
        {
            _Queue = new TsQueue("PPI", size, MaxPacketsInBuffer, System.Threading.ApartmentState.MTA, Skip, System.Threading.ThreadPriority.AboveNormal);
            _Handler = handler;

            _Queue.ItemDequeued += new TsQueue.ItemDequeuedEventHandler(Dequeue);
        }

        public bool Enabled
        {
            get { return _Queue.Enabled; }
            set { _Queue.Enabled = value; }
        }

        internal void Enqueue(object sender, SpokePacket newPacket)
        {
            _Queue.Enqueue(newPacket);
        }

        /// <summary>
        /// Dequeue events that carry no item are dropped; only real packets reach the handler.
        /// </summary>
        private void Dequeue(object sender, ItemDequeuedEventArgs e)
        {
            if (e.HasItem)
            {
                _Handler(sender, e);
            }
        }

        internal void Clear()
        {
            _Queue.Clear();
        }

        /// <summary>
        /// Detaching with a new delegate works because delegates compare equal by target and
        /// method. The queue is disabled before it is disposed.
        /// </summary>
        internal void Close()
        {
            _Queue.ItemDequeued -= new TsQueue.ItemDequeuedEventHandler(Dequeue);
            _Queue.Enabled = false;
            _Queue.Dispose();
        }
    }
}
