namespace ConciergeApp.States
{
    /// <summary>
    /// StateMachineが扱う状態のインターフェース。
    /// handleEventがnullを返すと現在の状態にとどまる。
    /// </summary>
    public interface IState
    {
        /// <summary>
        /// 状態の種別
        /// </summary>
        State.StateType Type { get; }

        /// <summary>
        /// 状態に入るときに呼ばれる
        /// </summary>
        void entry(Event e, IState previousState);

        /// <summary>
        /// 状態を出るときに呼ばれる
        /// </summary>
        void exit(Event e, IState nextState);

        /// <summary>
        /// イベントを処理し、次の状態を返す
        /// </summary>
        IState handleEvent(Event e);
    }
}
