// Called when the customer is asked to wait.
public delegate void DialogueSuspendedDelegate();
