// Stand-in for Unity's engine (headless): MonoBehaviour (coroutines, Invoke, messages by reflection).
using System;
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal override void SendAwake() => Messages.Send(this, "Awake");

        internal override void SendOnEnable()
        {
            Messages.Send(this, "OnEnable");
            if (!m_Started) Engine.QueueStart(this);
        }

        internal override void SendOnDisable() => Messages.Send(this, "OnDisable");
        internal override void SendOnDestroy() => Messages.Send(this, "OnDestroy");

        // ---- Coroutines ----

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (m_GameObject == null || !m_GameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
                return null;
            }
            return Coroutine.Start(this, routine);
        }

        public void StopCoroutine(Coroutine routine) => routine?.Stop();

        public void StopAllCoroutines() => Coroutine.StopAll(this);

        // ---- Invoke ----

        /// <summary>Calls the method named <paramref name="methodName"/> (any visibility, base classes too) after <paramref name="time"/> seconds.</summary>
        public void Invoke(string methodName, float time) => Invoker.Add(this, methodName, time, -1f);
        public void CancelInvoke(string methodName) => Invoker.Cancel(this, methodName);
    }
}
