/// <summary>
/// State contract with enter, exit, change and per-frame update hooks, plus plain and hierarchical
/// names.
/// </summary>
public interface IState
{
    void OnEnter();

    void OnExit();
    string Name { get; }
    string HierachicalName { get; }

    void OnStateChange(string newState);

    void OnUpdate();
    void OnFixedUpdate();

}
