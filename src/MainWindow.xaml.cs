/*
 * Mirrors the two password boxes into the Convertion data context, titles the window from the
 * assembly's file version, and saves the data on close unless the user keeps a running operation
 * going.
 */
using System.Diagnostics;
using System.ComponentModel;
using System.Reflection;
using System.Windows;

namespace Vss2Svn {
  public partial class MainWindow : Window {
    public MainWindow() {
      InitializeComponent();
      var versionInfo = FileVersionInfo.GetVersionInfo( Assembly.GetExecutingAssembly().Location );
      if ( versionInfo != null )
        this.Title = string.Format( "{0} [v{1}]", versionInfo.FileDescription, versionInfo.FileVersion );
    }
    /// <summary>
    /// Null when the DataContext is not a Convertion, so the handlers below rely on it being set
    /// before they run.
    /// </summary>
    private Vss2Svn.Classes.Convertion Data {
      get { return DataContext as Classes.Convertion; }
    }

    private void Window_Loaded( object sender, RoutedEventArgs e ) {
      pbSvnPassword.Password = Data.SvnPassword;
      pbVssPassword.Password = Data.VssPassword;
    }
    private void Window_Closing( object sender, CancelEventArgs e ) {
      // The question appears only while busy; any answer but Yes cancels the close, and only an
      // uncancelled close saves.
      e.Cancel = Data.IsBusy && MessageBox.Show( "Are you sure you want to stop current opeation?", "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question ) != MessageBoxResult.Yes;
      if ( !e.Cancel )
        Data.Save();
    }

    /// <summary>
    /// PasswordBox.Password does not support data binding, so each change is copied into the data
    /// by hand.
    /// </summary>
    private void pbVssPassword_PasswordChanged( object sender, RoutedEventArgs e ) {
      Data.VssPassword = pbVssPassword.Password;
    }

    private void pbSvnPassword_PasswordChanged( object sender, RoutedEventArgs e ) {
      Data.SvnPassword = pbSvnPassword.Password;
    }

    private void mClose_Click( object sender, RoutedEventArgs e ) {
      // Closing the window, unlike a shutdown, lets Window_Closing ask first and save.
      this.Close();
    }
  }
}
