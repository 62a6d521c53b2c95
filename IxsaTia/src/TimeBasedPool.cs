using System.Collections.Generic;

namespace IxsaTia
{
    /// <summary>
    /// Returned items sit in a ring of per-second queues and only reach the reusable main queue
    /// after ProcessSecond has rotated them to the front, so an item rests roughly
    /// SecondsToQueueOver seconds before reuse.
    /// </summary>
    public class TimeBasedPool<T> where T : ITimeBasedPoolable<T>
    {
        private readonly Queue<T>[] queuesBySecond;
        private readonly Queue<T> mainQueue;
        public readonly int SecondsToQueueOver;
        private Queue<T> firstQueue;
        private Queue<T> lastQueue;
        private readonly T CreatorEntry;

        public int NumberRawCreated = 0;
        public long NumberCreatedOrPoolRequested = 0;

        private bool hasAnythingToProcessPerSecond = false;

        /// <summary>
        /// SecondsToQueueOver must be at least 1; zero gives an empty array and the lastQueue
        /// lookup throws.
        /// </summary>
        public TimeBasedPool( int SecondsToQueueOver, int StartingItemCapacity, T CreatorEntry )
        {
            this.CreatorEntry = CreatorEntry;
            this.SecondsToQueueOver = SecondsToQueueOver;
            queuesBySecond = new Queue<T>[this.SecondsToQueueOver];
            for( int i = 0; i < queuesBySecond.Length; i++ )
                queuesBySecond[i] = new Queue<T>( StartingItemCapacity );
            mainQueue = new Queue<T>( StartingItemCapacity );
            firstQueue = queuesBySecond[0];
            lastQueue = queuesBySecond[queuesBySecond.Length - 1];
        }

        public void ReturnToPool( T item )
        {
            // Set before enqueueing so the next ProcessSecond call does not skip the rotation that
            // moves this item forward.
            hasAnythingToProcessPerSecond = true;
            lastQueue.Enqueue( item );
        }

        public T GetFromPoolOrCreate()
        {
            NumberCreatedOrPoolRequested++;
            if ( mainQueue.Count > 0 )
                return mainQueue.Dequeue();

            NumberRawCreated++;
            // CreatorEntry acts only as a factory sample; CreateNewForPool on it produces each
            // fresh item.
            T newSample = CreatorEntry;
            return newSample.CreateNewForPool();
        }

        public T GetFromPoolOrCreate( out bool DidCreate )
        {
            DidCreate = false;
            NumberCreatedOrPoolRequested++;
            if ( mainQueue.Count > 0 )
                return mainQueue.Dequeue();

            DidCreate = true;
            NumberRawCreated++;
            T newSample = CreatorEntry;
            return newSample.CreateNewForPool();
        }

        /// <summary>
        /// Call once per second. With three queues, an item returned now is in the last slot,
        /// reaches the front after two rotations and enters the main queue then.
        /// </summary>
        public void ProcessSecond()
        {
            if ( !hasAnythingToProcessPerSecond )
                return;

            // Drain the current front first so its items are not lost when it is recycled as the
            // new empty last queue.
            while ( firstQueue.Count > 0 ) //dequeue all of the first queue all the way
                mainQueue.Enqueue( firstQueue.Dequeue() );

            for( int i = 1; i < SecondsToQueueOver; i++ )
            {
                //shuffle all queues down 
                queuesBySecond[i - 1] = queuesBySecond[i];
            }

            //take the old first, shift it to the last and make it the new LastQueue
            queuesBySecond[SecondsToQueueOver - 1] = firstQueue;
            // The recycled queue is empty at this point, so new returns start a fresh full wait.
            lastQueue = firstQueue;
            //set the first queue to be what used to be the second queue
            firstQueue = queuesBySecond[0];

            //now we just need to repeat the dequeue procedure above for the new first queue, ugh
            while ( firstQueue.Count > 0 ) //dequeue all of the first queue all the way
                mainQueue.Enqueue( firstQueue.Dequeue() );

            // Reset and rescan so idle seconds cost nothing once every waiting queue is empty.
            hasAnythingToProcessPerSecond = false;
            //now that we have done that, check if everything is 0
            for( int i = 0; i < queuesBySecond.Length; i++ )
            {
                if ( queuesBySecond[i].Count > 0 )
                {
                    hasAnythingToProcessPerSecond = true;
                    break;
                }
            }
        }
    }
}
