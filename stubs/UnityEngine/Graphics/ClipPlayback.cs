// Stand-in helper (internal): plays one AnimationClipData, advancing its time and sending its events.
namespace UnityEngine
{
    internal class ClipPlayback
    {
        public readonly AnimationClipData clip;
        public float time;
        public bool done;      // the end was reached (events up to the end are sent)
        public bool replaced;  // the owner switched to another playback, even from inside an event

        public ClipPlayback(AnimationClipData clip)
        {
            this.clip = clip;
        }

        // Advances by dt and sends the events whose time was passed; true when the end is reached this call.
        public bool Advance(float dt, Component owner)
        {
            if (done)
            {
                return false;
            }
            float from = time;
            time += dt;
            bool ended = time >= clip.length;
            foreach (var e in clip.events.ToArray())
            {
                if (e.time >= from && (e.time < time || (ended && e.time <= clip.length)))
                {
                    owner.gameObject.SendMessage(e.method, e.argument, SendMessageOptions.DontRequireReceiver);
                    if (replaced)
                    {
                        return false;
                    }
                }
            }
            if (ended)
            {
                time = clip.length;
                done = true;
            }
            return ended;
        }
    }
}
