namespace Briradex.DynamicRetail.Signature.SessionService {
    
    /// <remarks/>
    public delegate void loginCompletedEventHandler(object sender, loginCompletedEventArgs e);
    
    /// <remarks/>
    public delegate void logoutCompletedEventHandler(object sender, logoutCompletedEventArgs e);
}
