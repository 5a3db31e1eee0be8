using System.Collections.Generic;
using UnityEngine;

namespace Norvonor.LPEngine
{
    /// <summary>
    /// Game-wide services: named pause locks and menu input.
    /// </summary>
    public static class GameManager
    {
        public static readonly PauseManager PAUSE = new PauseManager();
        public static readonly InputManager INPUT = new InputManager();
    }

    /// <summary>
    /// Named pause locks; each system checks only its own lock.
    /// </summary>
    public class PauseManager
    {
        private readonly HashSet<string> _heldLocks = new HashSet<string>();

        public void Pause(string lockName)
        {
            _heldLocks.Add(lockName);
        }

        public void Resume(string lockName)
        {
            _heldLocks.Remove(lockName);
        }

        public bool IsPaused(string lockName)
        {
            return _heldLocks.Contains(lockName);
        }
    }

    /// <summary>
    /// Menu input read from the engine's buttons for this frame.
    /// </summary>
    public class InputManager
    {
        private int _interactBlockedUntilFrame;

        /// <summary>
        /// False for the given number of frames after SetInteractDelay, counting the current one.
        /// </summary>
        public bool GetInteractDown()
        {
            return Time.frameCount > _interactBlockedUntilFrame && Input.GetButtonDown("Submit");
        }

        public bool GetBackButtonDown()
        {
            return Input.GetButtonDown("Cancel");
        }

        public void SetInteractDelay(int frames)
        {
            _interactBlockedUntilFrame = Time.frameCount + frames;
        }

        /// <summary>
        /// The direction pressed this frame, zero when none.
        /// </summary>
        public Vector2 GetDirectionDown()
        {
            return new Vector2(
                (Input.GetButtonDown("Right") ? 1 : 0) - (Input.GetButtonDown("Left") ? 1 : 0),
                (Input.GetButtonDown("Up") ? 1 : 0) - (Input.GetButtonDown("Down") ? 1 : 0));
        }
    }
}
