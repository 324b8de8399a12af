/*
 * Keeps a stack of screen names for navigation, with the current screen at the end of the list and
 * the one under it as the previous screen. Push adds a screen, Pop and PopIf remove the top, and
 * Set replaces the whole history with one screen; Push and Pop log the stack left after the
 * change.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BrataRen.Framework.Services.GameScreenData
{
    public class GameScreenDataProvider : IProvider
    {
        private readonly string TAG = "[GameScreenData] ";
        /// <summary>
        /// The last element is the top: index Count-1 is the current screen, Count-2 the previous
        /// one.
        /// </summary>
        private List<string> stack = new List<string>();

        public bool isEmpty
        {
            get
            {
                return stack.Count == 0;
            }
        }

        public bool hasPrevious
        {
            get
            {
                // Needs two entries, the current screen and one under it.
                return stack.Count > 1;
            }
        }

        public void Push(string screenName)
        {
            stack.Add(screenName);
            Debug.Log(TAG + "Pushing new Screen: " + screenName + " Last Stack: " + string.Join(", ", stack.ToArray()));
        }

        public string Pop()
        {
            // On an empty stack this logs a warning and returns null instead of throwing.
            string removedScreenName = null;
            if (!isEmpty)
            {
                var lastIndex = stack.Count - 1;
                removedScreenName = stack[lastIndex];
                stack.RemoveAt(lastIndex);

                Debug.Log(TAG + "Popping Screen: " + removedScreenName + " Last Stack: " + string.Join(", ", stack.ToArray()));
            }
            else
            {
                Debug.LogWarning (TAG + "Cannot pop because there is not found any screen in stack.");
            }

            return removedScreenName;
        }

        /// <summary>
        /// Pops only when the top equals screenName exactly: with [Menu, Game], PopIf("Game")
        /// leaves [Menu] and returns true, while PopIf("Menu") returns false; an empty stack
        /// returns false without a warning.
        /// </summary>
        public bool PopIf(string screenName)
        {
            bool popped = false;
            if (!isEmpty)
            {
                if (stack[stack.Count - 1] == screenName)
                {
                    Pop();
                    popped = true;
                }
                else
                {
                    Debug.LogWarning (TAG + "Cannot pop because the last screen on stack is: " + screenName);
                }
            }

            return popped;
        }

        /// <summary>
        /// History is dropped, so hasPrevious stays false until the next Push.
        /// </summary>
        public void Set(string screenName)
        {
            Debug.Log(TAG + "Setting new Screen: " + screenName);
            stack.Clear();
            stack.Add(screenName);
        }

        public string GetCurrentScreenName()
        {
            return isEmpty ? null : stack[stack.Count - 1];
        }

        public string GetPreviousScreenName(bool getCurrentIfDoesNotExists = false)
        {
            // With one entry this returns it only when getCurrentIfDoesNotExists is true,
            // otherwise null; an empty stack gives null either way.
            return hasPrevious ? stack[stack.Count - 2] : getCurrentIfDoesNotExists ? GetCurrentScreenName() : null;
        }

        public void Start()
        {
        }

        public void Awake()
        {
        }

        public void Destroy()
        {
        }
    }
}
