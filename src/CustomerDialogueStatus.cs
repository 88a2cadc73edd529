/*
 * Holds a customer's dialogue state: remaining questions and devices, attempt counters, and
 * happiness, all filled in by callers.
 */
using System.Collections.Generic;

public class CustomerDialogueStatus
{
    public CustomerInfo info;

    public List<string> remainingQuestionsList;
    public List<string> remainingDeviceList;

    public int availableQuestionAttempt;
    public int availableProposalAttempt;

    public float happyness;

    public CustomerDialogueStatus(){}
}
