/*
 * Keeps three on/off consumable slots, one per Consumable value, stored as a JSON string in
 * PlayerPrefs under a prefixed key. Every slot change writes the string locally and, unless told
 * not to, asks the progression facade, when one exists, to save online. Loading either parses the
 * stored string or resets all slots when nothing is stored.
 */
using UnityEngine;
using System.Text;
using LitJson;

public class consumableInventory{
	
	public const int MAX_SLOTS = 3;
	public const string CONSUMABLE_KEY = "coninv";
	public enum Consumable{GRASS,POINTS,TIME};
	private const string CONSUMABLE_STATE = "cistate";
	
	public bool[] _slots = new bool[MAX_SLOTS];
	
	public void setSlot(Consumable consumable){
		
		switch(consumable){
		case Consumable.GRASS:
			_slots[0]=true;
			break;
		case Consumable.POINTS:
			_slots[1]=true;
			break;
		case Consumable.TIME:
			_slots[2]=true;
			break;
		}
		
		saveInventory();
	}
	
	public void clearSlots(){
		for(int i = 0; i < MAX_SLOTS; i++){
			_slots[i]=false;
		}
		
		saveInventory();
	}
	
	public void loadInventory(){
		string temp = PlayerPrefsFacade.GetString(GameDefines.GlobalDefines._prePend+CONSUMABLE_KEY);
		// An empty string is taken as no saved inventory, so all slots reset to false and are
		// written back.
		if(temp==string.Empty){
			Debug.LogWarning("consumable inventory NOT found");
			clearSlots();
			saveInventory();
		}else{
			parseSerialisedConsumableInventory(temp);
			// Slot order follows setSlot: index 0 is GRASS, 1 POINTS, 2 TIME.
			GameChangers.LoadGameChangerStates(_slots[0],_slots[1],_slots[2]);
		}
	}
	
	public string serializeConsumableInventory(){
		var sb = new StringBuilder();
		JsonWriter writer = new JsonWriter(sb);
		
		writer.WriteObjectStart();
		for(int i = 0; i < MAX_SLOTS; i++){
			// Keys are "cistate" plus the index, e.g.
			// {"cistate0":true,"cistate1":false,"cistate2":false}.
			writer.WritePropertyName(CONSUMABLE_STATE+i);
			writer.Write(_slots[i]);
		}
		writer.WriteObjectEnd(); 

		return sb.ToString();
	}
	
	public void saveInventory(bool saveOnline = true){
		PlayerPrefsFacade.SetString(GameDefines.GlobalDefines._prePend+CONSUMABLE_KEY,serializeConsumableInventory());
		if(playerProgressionFacade.Instance!=null && saveOnline)playerProgressionFacade.Instance.SavePlayerDataOnline();
	}
	
	public void parseSerialisedConsumableInventory(JsonData jData){		
		for(int i = 0; i < MAX_SLOTS; i++){
			// A key absent from the data leaves that slot's current value unchanged.
			if(jData.TryGet(CONSUMABLE_STATE+i) != null)
			{
				_slots[i] = (bool)jData.TryGet(CONSUMABLE_STATE+i);
			}
		}
	}
	
	private void parseSerialisedConsumableInventory(string consumableData){
		var reader = new JsonReader(consumableData); 
		
		JsonData jData = LitJson.JsonMapper.ToObject( reader );
		
		for(int i = 0; i < MAX_SLOTS; i++){
			if(jData.TryGet(CONSUMABLE_STATE+i) != null)
			{
				_slots[i] = (bool)jData.TryGet(CONSUMABLE_STATE+i);
			}
		}
	}
}
