using System;
using System.Windows.Input;

namespace Vss2Svn.Classes {
  /// <summary>
  /// A command whose sole purpose is to 
  /// relay its functionality to other
  /// objects by invoking delegates. The
  /// default return value for the CanExecute
  /// method is 'true'.
  /// </summary>
  public class RelayCommand : ICommand {

    private readonly Action<object> _execute;
    private readonly Predicate<object> _canExecute;
    private bool? _canExecuteState;

    /// <summary>
    /// Creates a new command.
    /// </summary>
    /// <param name="execute">
    /// The execution logic.
    /// </param>
    /// <param name="canExecute">
    /// The execution status logic.
    /// </param>
    public RelayCommand( Action<object> execute, Predicate<object> canExecute ) {
      _execute = execute;
      _canExecute = canExecute;
    }

    /// <summary>
    /// Creates a new command that can always execute.
    /// </summary>
    /// <param name="execute">
    /// The execution logic.
    /// </param>
    public RelayCommand( Action<object> execute ) : this( execute, null ) {
    }

    #region ICommand Members

    /// <summary>
    /// Defines the method that determines 
    /// whether the command can execute in
    /// its current state.
    /// </summary>
    /// <param name="parameter">
    /// Data used by the command. 
    /// If the command does not require data 
    /// to be passed, this object can be set
    /// to null.
    /// </param>
    /// <returns>True if this command can be executed;
    /// otherwise false.
    /// </returns>
    public bool CanExecute( object parameter ) {
      // With no predicate the command is always executable.
      var nextState = _canExecute != null ? _canExecute( parameter ) : true;
      // The first query, or any change of the result, raises CanExecuteChanged; callers
      // re-querying CanExecute from that event see an unchanged value the second time, so the
      // chain stops.
      if ( !_canExecuteState.HasValue || _canExecuteState.Value != nextState ) {
        _canExecuteState = nextState;
        OnCanExecuteChanged();
      }
      return nextState;
    }

    /// <summary>
    /// Fires when changes occur that affect whether
    /// or not the command should execute.
    /// </summary>
    public event EventHandler CanExecuteChanged;

    /// <summary>
    /// Defines the method to be called when the command is invoked.
    /// </summary>
    /// <param name="parameter">
    /// Data used by the command.  If the command does not require 
    /// data to be passed, this object can be set to null.
    /// </param>
    public void Execute( object parameter ) {
      // Execute re-checks CanExecute, so the action never runs while the predicate returns false,
      // even if a caller skips the check.
      if ( this.CanExecute( parameter ) ) {
        _execute( parameter );
      }
    }

    private void OnCanExecuteChanged() {
      // Copying the delegate first keeps a handler removed on another thread from being invoked as
      // null.
      var handler = CanExecuteChanged;
      if ( handler != null )
        handler( this, new EventArgs() );
    }

    #endregion // ICommand Members
  }
}
