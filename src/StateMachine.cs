using System;
using System.Reflection;

/// <summary>
/// Calls methods named Begin_X, Update_X and End_X on the owner object, where X is an enum name,
/// found by reflection.
/// </summary>
public class StateMachine<T> where T : struct, IConvertible
{    
    private Action[] StartState;
    private Action[] UpdateState;
    private Action[] EndState;
    private object stateClass;
    private bool isInitialized;


    public T oldState { get; private set; }
    public T currentState { get; private set; }
    public T newState { get; private set; }


    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="className">The class the enum is written is</param>
    public StateMachine(object className)
    {
        if (!typeof(T).IsEnum)
            throw new ArgumentException("T must be an enumerated type");

        stateClass = className;
        CreateDelegate();
    }

    /// <summary>
    /// Clears Memory
    /// </summary>
    ~StateMachine()
    {
        for (int i = 0; i < StartState.Length; i++)
        {
            StartState[i] = null;
            UpdateState[i] = null;
            EndState[i] = null;
        }
    }

    /// <summary>
    /// Sets the state machine to new state
    /// Will call the current states to end, then call /Begin/ to the new State
    /// </summary>
    /// <param name="state"></param>
    public void SetState(T state, bool forceUpdate = false)
    {
        if (!typeof(T).IsEnum)
            throw new ArgumentException("T must be an enumerated type");

        int state_int = (int)(object)state;

        // Setting the state already current or pending does nothing, except for the very first
        // call, which always runs Begin.
        if (((int)(object)currentState != state_int && (int)(object)newState != state_int) || !isInitialized)
        {
            int current_int = (int)(object)currentState;
            // Set the new state
            newState = state;

            // End The current Machine
            if (EndState[current_int] != null && isInitialized)
                EndState[current_int]();

            isInitialized = true;

            // Changes the states
            oldState = currentState;
            currentState = state;

            // Start the new state
            if (StartState[state_int] != null)
                StartState[state_int]();
            // forceUpdate runs the new state's Update at once instead of waiting for the next
            // Update call.
            if (forceUpdate)
                if (UpdateState[state_int] != null)
                    UpdateState[state_int]();
        }
    }

    /// <summary>
    /// Creates the delegate array by reflection
    /// </summary>
    private void CreateDelegate()
    {
        string[] enumNames = Enum.GetNames(typeof(T));

        Array.Resize(ref StartState, enumNames.Length);
        Array.Resize(ref UpdateState, enumNames.Length);
        Array.Resize(ref EndState, enumNames.Length);

        for (int i = 0; i < enumNames.Length; i++)
        {
            // For each state build up the delegate
            // Search for functions with the form Begin_XXXX, Update_XXXX, End_XXXX
            // Where XXXX is the state of the enum
            StartState[i] = ConfigureDelegate("Begin_" + enumNames[i]);
            UpdateState[i] = ConfigureDelegate("Update_" + enumNames[i]);
            EndState[i] = ConfigureDelegate("End_" + enumNames[i]);
        }
    }

    /// <summary>
    /// Cathes the method using reflection into an Action
    /// </summary>
    /// <param name="functionName"></param>
    /// <returns></returns>
    private Action ConfigureDelegate(string functionName)
    {
        // Matches public or private instance methods; a missing method leaves that slot null and
        // it is skipped.
        MethodInfo method = stateClass.GetType().GetMethod(functionName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.InvokeMethod);
        if (method != null)
            return (Action)Delegate.CreateDelegate(typeof(Action), stateClass, functionName);
        else
            return null;
    }

    /// <summary>
    /// Updates the current state machine
    /// </summary>
    public void Update()
    {
        int state_int = (int)(object)currentState;
        if (UpdateState[state_int] != null)
            UpdateState[state_int]();
    }
}
