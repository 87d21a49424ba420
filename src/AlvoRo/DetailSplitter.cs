using System;
using System.Collections.Generic;

namespace AlvoRo
{
    /// <summary>
    /// Lays a raid's map out in map objects (rooms, halls, junctions, corridors), one grid cell at a time,
    /// and keeps which of them are explored.
    /// </summary>
    public class DetailSplitter
    {
        public event Action<int, ExplorableType, Pair<int, int>, Pair<int, int>> OnMapObjectCreated = (id, type, position, size) => { };
        public event Action OnAllMapObjectsCreated = () => { };

        public readonly StateKeeper stateKeeper = new StateKeeper();

        int nextId;

        /// <summary>
        /// Lays out one map object at its grid position; returns its id.
        /// </summary>
        public int CreateMapObject(ExplorableType type, Pair<int, int> position, Pair<int, int> size)
        {
            int id = nextId++;
            OnMapObjectCreated(id, type, position, size);
            return id;
        }

        public void FinishLayout()
        {
            OnAllMapObjectsCreated();
        }

        public class StateKeeper
        {
            public event Action<int> OnMapObjectExplored = id => { };

            readonly HashSet<int> explored = new HashSet<int>();

            /// <summary>
            /// Only the first exploration of a map object is told.
            /// </summary>
            public void Explore(int id)
            {
                if (explored.Add(id))
                    OnMapObjectExplored(id);
            }
        }
    }
}
