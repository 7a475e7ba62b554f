/*
 * Shows text messages one at a time through an animated UI Text. Enqueue ignores empty text and
 * non-positive durations. Update dequeues the next message only while animator layer 0 is in the
 * "MessageIdle" state, which keeps shown messages from overlapping. ShowMessage sets the text,
 * triggers "On", waits the duration and triggers "Off".
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class MessageQueue : MonoBehaviour {

    public struct Message {
        public string text;
        public float duration;

        public Message(string text, float duration) {
            this.text = text;
            this.duration = duration;
        }
    }

    [SerializeField] private Animator animator;
    [SerializeField] private Text text;

    private Queue<Message> queue = new Queue<Message>();

    private void Update() {
        if (queue.Count > 0) {
            if (animator.GetCurrentAnimatorStateInfo(0).IsName("MessageIdle")) {
                StartCoroutine(ShowMessage(queue.Dequeue()));
            }
        }
    }

    private IEnumerator ShowMessage(Message message) {
        text.text = message.text;
        animator.SetTrigger("On");
        // WaitForSeconds uses scaled time, so a duration of 2 lasts longer when timeScale is below
        // 1.
        yield return new WaitForSeconds(message.duration);
        animator.SetTrigger("Off");
    }

    public void Enqueue(string messageText, float messageDuration) {
        if (string.IsNullOrEmpty(messageText) || messageDuration <= 0) {
            return;
        }
        queue.Enqueue(new Message(messageText, messageDuration));
    }
}
