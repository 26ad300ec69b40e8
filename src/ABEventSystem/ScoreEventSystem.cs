/*
 * Score implementation of IEventSystem; both of its entry points allocate a local empty JSON
 * object and return.
 */
using UnityEngine;

namespace ABEventSystem
{
    public class ScoreEventSystem : IEventSystem
    {
        public void InitializeManager(string inputMsg)
        {
            SimpleJSON.JSONNode inputJson = new SimpleJSON.JSONClass();
        }

        public void UpdateEventManager(string inputMsg)
        {
            SimpleJSON.JSONNode inputJson = new SimpleJSON.JSONClass();
        }
    }
}
