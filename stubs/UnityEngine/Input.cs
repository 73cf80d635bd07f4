// Stand-in for the Unity engine's Input, Touch, TouchPhase, KeyCode and DeviceOrientation: state comes from a queue of frames the frame loop consumes (stubs/UnityEngine, engine core).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27
    }

    public enum DeviceOrientation
    {
        Unknown = 0,
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4,
        FaceUp = 5,
        FaceDown = 6
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        private sealed class Frame
        {
            public Touch[] Touches = new Touch[0];
            public readonly List<KeyCode> KeysDown = new List<KeyCode>();
            public readonly List<KeyCode> KeysUp = new List<KeyCode>();
        }

        private static readonly object s_lock = new object();
        private static readonly Queue<Frame> s_queue = new Queue<Frame>();
        private static Frame s_current = new Frame();
        private static Vector3 s_mousePosition;

        /// <summary>The device's orientation; tests and the player may set it (stand-in-only setter).</summary>
        public static DeviceOrientation deviceOrientation { get; set; } = DeviceOrientation.Portrait;

        public static Touch[] touches
        {
            get { return (Touch[])s_current.Touches.Clone(); }
        }

        public static int touchCount
        {
            get { return s_current.Touches.Length; }
        }

        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= s_current.Touches.Length)
            {
                throw new UnityException("Index out of bounds.");
            }
            return s_current.Touches[index];
        }

        public static Vector3 mousePosition
        {
            get { return s_mousePosition; }
        }

        public static Vector2 mouseScrollDelta
        {
            get { return Vector2.zero; }
        }

        // The mouse is simulated from the first touch, as Unity does on a touch device.
        public static bool GetMouseButton(int button)
        {
            return button == 0 && s_current.Touches.Length > 0 && s_current.Touches[0].phase != TouchPhase.Ended && s_current.Touches[0].phase != TouchPhase.Canceled;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && s_current.Touches.Length > 0 && s_current.Touches[0].phase == TouchPhase.Began;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && s_current.Touches.Length > 0 && (s_current.Touches[0].phase == TouchPhase.Ended || s_current.Touches[0].phase == TouchPhase.Canceled);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return s_current.KeysDown.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return s_current.KeysUp.Contains(key);
        }

        /// <summary>Queues one frame of touches; each queued frame is current for one EngineLoop.RunFrame (stand-in only).</summary>
        public static void QueueFrame(params Touch[] frameTouches)
        {
            Enqueue(new Frame { Touches = frameTouches ?? new Touch[0] });
        }

        /// <summary>Queues a tap: a frame with the finger down at the position, then a frame with it lifted (stand-in only).</summary>
        public static void QueueTap(Vector2 position)
        {
            QueueFrame(MakeTouch(position, Vector2.zero, TouchPhase.Began));
            QueueFrame(MakeTouch(position, Vector2.zero, TouchPhase.Ended));
        }

        /// <summary>Queues a drag: down at from, the given number of moving frames to to, then lifted at to (stand-in only).</summary>
        public static void QueueDrag(Vector2 from, Vector2 to, int frames)
        {
            if (frames < 1)
            {
                frames = 1;
            }
            QueueFrame(MakeTouch(from, Vector2.zero, TouchPhase.Began));
            Vector2 previous = from;
            for (int i = 1; i <= frames; i++)
            {
                Vector2 current = Vector2.Lerp(from, to, (float)i / frames);
                QueueFrame(MakeTouch(current, current - previous, TouchPhase.Moved));
                previous = current;
            }
            QueueFrame(MakeTouch(to, Vector2.zero, TouchPhase.Ended));
        }

        /// <summary>Queues a key press: a frame with the key down, then a frame with it released (stand-in only).</summary>
        public static void QueueKeyDown(KeyCode key)
        {
            Frame down = new Frame();
            down.KeysDown.Add(key);
            Enqueue(down);
            Frame up = new Frame();
            up.KeysUp.Add(key);
            Enqueue(up);
        }

        private static Touch MakeTouch(Vector2 position, Vector2 delta, TouchPhase phase)
        {
            return new Touch { fingerId = 0, position = position, deltaPosition = delta, deltaTime = Time.unscaledDeltaTime, tapCount = 1, phase = phase };
        }

        private static void Enqueue(Frame frame)
        {
            lock (s_lock)
            {
                s_queue.Enqueue(frame);
            }
        }

        internal static void NextFrame()
        {
            lock (s_lock)
            {
                s_current = s_queue.Count > 0 ? s_queue.Dequeue() : new Frame();
            }
            if (s_current.Touches.Length > 0)
            {
                Vector2 position = s_current.Touches[0].position;
                s_mousePosition = new Vector3(position.x, position.y, 0f);
            }
        }

        internal static void Clear()
        {
            lock (s_lock)
            {
                s_queue.Clear();
                s_current = new Frame();
            }
        }
    }
}
