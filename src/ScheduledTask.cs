/*
 * Base for a task that runs actions at chosen moments. Initialize asks the subclass's OnStart for
 * the first NextCall, and Update, called each frame with the current time, runs the pending action
 * once its time has come. Actions reschedule themselves through SetNextCall, and a null NextCall
 * makes the task remove itself from TrueTime. Subclasses override the XML and dictionary hooks to
 * persist their own state.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;

/// <summary>
/// Представляет отложенную задачу на выполнение в определенный момент времени (в прошлом или будущем).
/// </summary>
public abstract class ScheduledTask {

    public class NextCall {
        public DateTime time;
        public Action action;
        public NextCall(Action action, DateTime time) {
            this.action = action;
            this.time = time;
        }
        /// <summary>
        /// Runs the action at once and leaves time at default(DateTime), the earliest value, so any
        /// later Update finds it due.
        /// </summary>
        public NextCall(Action action) : this(action, default(DateTime)) {
            action();
        }
        /// <summary>
        /// The moment is counted from TrueTime.Now at construction.
        /// </summary>
        public NextCall(Action action, TimeSpan span) : this(action, TrueTime.Now + span) { }
        /// <summary>
        /// Seconds are rounded to whole milliseconds, so 1.5 becomes 1500 ms.
        /// </summary>
        public NextCall(Action action, float spanSeconds) : this(action, new TimeSpan(0, 0, 0, 0, Mathf.RoundToInt(spanSeconds * 1000))) { }
    }

    /// <summary>
    /// Уникальный ключ таска
    /// </summary>
    public string uniqueID;

    /// <summary>
    /// Следующий вызов
    /// </summary>
    protected NextCall nextCall;

    /// <summary>
    /// Вызывается при запуске (добавлении в TrueTime) таска, только один раз.<br />
    /// Должен возвращать NextCall с моментом, когда нужно будет выполнить следующее действие.
    /// </summary>
    public abstract NextCall OnStart(DateTime time);

    #region System

    /// <summary>
    /// Создай и верни! Не забывай про [System.Serializable]
    /// </summary>
    protected ScheduledTask() { }

    /// <summary>
    /// (Re)инициализировать подсчет
    /// </summary>
    public void Initialize(DateTime dateTime) {
        nextCall = OnStart(dateTime);
    }

    /// <summary>
    /// Вызывается с каждым фреймом, проверяет нужно ли выполнить действие.
    /// </summary>
    /// <param name="currentTime">Серверное (с учетом TrueTime.cs) время</param>
    public void Update(DateTime currentTime) {
        // A null next call, such as OnStart returning null, removes the task from the schedule.
        if (nextCall == null) { TrueTime.Unschedule(this); return; }
        // nextCall is not cleared after running, so the action runs again on every Update until it
        // sets a new call. Exceptions are logged and not rethrown to the caller.
        if (nextCall.time <= currentTime) {
            try { nextCall.action(); } catch (Exception ex) { Debug.LogException(ex); }
        }
    }

    /// <summary>
    /// Сохраняет в виде xml.
    /// </summary>
    public virtual void Serialize(XElement xml) { }

    /// <summary>
    /// Загружает обратно из XML в таск.
    /// </summary>
    public virtual void Deserialize(XElement xml) { }

    /// <summary>
    /// Сохраняет в json.
    /// </summary>
    /// <returns>It's json (webgl way)</returns>
    public virtual Dictionary<string, object> Serialize() { return new Dictionary<string, object>(); }

    /// <summary>
    /// Загружает обратно из json.
    /// </summary>
    public virtual void Deserialize(Dictionary<string, object> json) { }

    #endregion

    #region Instruments

    /// <summary>
    /// Задать следующее действие для выполнения в указанный момент времени. 
    /// Момент времени в настоящем или будущем.
    /// </summary>
    /// <param name="action">Действие на выполнении</param>
    /// <param name="time">Момент времени, в который вызвать указанный метод</param>
    public void SetNextCall(Action action, DateTime time) {
        nextCall = new NextCall(action, time);
    }
    public void SetNextCall(Action action, TimeSpan span) {
        nextCall = new NextCall(action, span);
    }
    public void SetNextCall(Action action, float spanSeconds) {
        nextCall = new NextCall(action, spanSeconds);
    }

    #endregion
}
