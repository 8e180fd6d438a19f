using System;
using UnityEngine;

/// <summary>
/// Encapsulate the logic for tracking when an animal is hungry.  This class does not contain
/// any reference to a model and is standalone.  
/// </summary>
public class AnimalHunger {
    public enum Validation {
        Error,
        NotConnected,
        Valid
    }

    private AnimalData _animalData;
    private int _timeOverride;

    /// <summary>
    /// Initializes a new instance of the <see cref="AnimalHunger"/> class.
    /// </summary>
    /// <param name="animalData">Animal data.</param>
    public AnimalHunger(AnimalData animalData) {
        _animalData = animalData;
        _timeOverride = 0;
        
        if (_animalData != null && GameConfig.instance.AnimalLevel.AnimalRankSettings != null)
        {
        	for(int i=0; i<GameConfig.instance.AnimalLevel.AnimalRankSettings.Length; i++)
        	{
        		// The first entry whose name matches exactly wins.
        		if(GameConfig.instance.AnimalLevel.AnimalRankSettings[i].AnimalName.Equals(_animalData.Name))
        		{
        			// A value of zero or below here leaves the animal's own HungryCooldownSeconds
        			// in use.
        			_timeOverride=GameConfig.instance.AnimalLevel.AnimalRankSettings[i].HungryCooldownSeconds;
        			break;
        		}
        	}
        }
    }

    /// <summary>
    /// Gets a value indicating whether this <see cref="AnimalHunger"/> is hungry.
    /// </summary>
    /// <value><c>true</c> if is hungry; otherwise, <c>false</c>.</value>
    public bool IsHungry {
        get {
            bool hungry = false;
            AnimalHunger.Validation valid = Validate();
            // Hungry only once the cooldown has passed and Validate returns Valid. Being offline
            // or having an invalid clock always reads as not hungry. Validate runs on every read.
            hungry = GetHungerTimeUtc < Util.GetUTCSeconds() && valid == AnimalHunger.Validation.Valid;
            return hungry;
        }
    }

    /// <summary>
    /// Gets the get hunger time.
    /// </summary>
    /// <value>The get hunger time.</value>
    public long GetHungerTimeUtc {
        get { 
            // With no animal data this stays 0, which is always in the past, so IsHungry then
            // depends only on Validate.
            long timeUtc = 0;
            if (_animalData != null) {
                // If the animal's rank settings define a cooldown, it is used instead of AnimalData.HungryCooldownSeconds.
                if(_timeOverride > 0 )
                	timeUtc = PlayerState.GetTimer(_animalData.Name) + _timeOverride;
                else
                	timeUtc = PlayerState.GetTimer(_animalData.Name) + _animalData.HungryCooldownSeconds;
            }
            return timeUtc;
        }
    }

    public string GetFoodSprite(){
        string foodSprite = string.Empty;
        if(_animalData!= null){
            foodSprite = _animalData.HungerIcon;
        }
        return foodSprite;
    }

    /// <summary>
    /// Gets the total seconds to wait in between hungry.
    /// </summary>
    /// <value>The total seconds.</value>
    public long GetTotalSeconds {
        get { 
            long timeSeconds = 0;
            if (_animalData != null) { // use the rank cooldown if the animal's rank entitles it to it.
				if(_timeOverride > 0)
					timeSeconds = _timeOverride;
				else
                	timeSeconds = _animalData.HungryCooldownSeconds;
            }
            return timeSeconds;
        }
    }

    /// <summary>
    /// Gets the name of the animal.
    /// </summary>
    /// <value>The name of the animal.</value>
    public string AnimalName {
        get { 
            string animalName = string.Empty;
            if (_animalData != null) {
                animalName = _animalData.Name;
            }
            return animalName;
        }
    }

    /// <summary>
    /// Validate this instance to see if it is valid to feed. The tests validate that there is at least
    /// network connectivity and tests to see if time is being cheated.
    /// </summary>
    /// <returns>The state of validity.</returns>
    public Validation Validate() {
        Validation valid = AnimalHunger.Validation.Valid;
        if (DeviceManager.instance == null || !DeviceManager.instance.IsConnectedToNetwork) {
            valid = AnimalHunger.Validation.NotConnected;
        }

        // Checked even when offline, and Error overrides NotConnected because it is assigned last.
        if (!ServiceManager.M3AClient.IsClockValid) {
            // Our clock in incapable of being used so we should just not allow access to feeding
            ServiceManager.M3AClient.LogCheater("Potential cheater: AnimalHunger Validate called when clock is not valid. {0}", GetHungerTimeUtc.ToString());
            valid = AnimalHunger.Validation.Error;
        }
        return valid;
    }

    /// <summary>
    /// Feed this instance the animal.
    /// </summary>
    public void Feed() {
        if (_animalData != null) {
            // Restarts the cooldown from the timer PlayerState keeps for this animal's name.
            PlayerState.SetTimer(_animalData.Name);
        }
    }
}
