// Called when the customer at the desk changes mood during a dialogue.
public delegate void CustomerReactionChangeDelegate(CustomerState state);
