/// <summary>
/// Snapshot of a customer for dialogue use. Built from a Customer, it takes the id, name, wanted
/// device and the store's current difficulty, and derives the mood from endurance: exactly 4 gives
/// Normal, 0 or below Angry, above 4 Happy, anything else Bored. Built from a bare avatar, it gets
/// Easy difficulty, the first registry device, Happy, and no unique id.
/// </summary>
public class CustomerInfo
{
    public string uniqueId;
    public string name;
    public CustomerDifficulty difficulty;
    public CustomerState state;
    public Device targetDevice;
    public CharacterAvatar customerAvatar;

    public CustomerInfo(Customer customer)
    {
        uniqueId = customer.uniqueID;
        name = customer.avatar.username;
        difficulty = StoreManager.difficulty;
        targetDevice = customer.wantedDevice;
        if (customer.endurance == 4)
            state = CustomerState.Normal;
        else if (customer.endurance <= 0)
            state = CustomerState.Angry;
        else if (customer.endurance > 4)
            state = CustomerState.Happy;
        else
            state = CustomerState.Bored;
            
        customerAvatar = customer.avatar;
    }

    public CustomerInfo(CharacterAvatar avatar)
    {
        name = avatar.username;
        customerAvatar = avatar;
        difficulty = CustomerDifficulty.Easy;
        targetDevice = Registry.devices[0];
        state = CustomerState.Happy;
    }
}
