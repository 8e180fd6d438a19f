/// <summary>
/// Reloads the local player's animal as the current favorite creature, but only when the given
/// controller reports a new selection. The state ends in every case.
/// </summary>
public class ActionLoadNewPlayerAnimal : FSMBase
{
    private PlayerController _playerController;

    public ActionLoadNewPlayerAnimal(PlayerController pc)
    {
        _playerController = pc;
    }
    public override void OnEnter()
    {
        if (_playerController != null && _playerController.IsNewAnimalSelected())
        {
            _playerController.NewAnimalUpdated();
            _playerController.LoadPlayerAnimal(PlayerState.GetFavoriteCreature(), true);
        }

        this.ExitState();
    }
}
