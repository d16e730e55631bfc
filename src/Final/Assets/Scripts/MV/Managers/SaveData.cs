using UnityEngine;
using System.IO; //we Allow for Binary Reader/Writer
using System.Runtime.Serialization.Formatters.Binary; //Alows to Serialize and Deserialize Binary Format
using System; //For Type

//Class that holds all game data for Saving and Loading
static public class SaveData {
private static GameData _savedGame;

	/// <summary>
	/// A default GameData is created lazily, so this never returns null, and saving before any load
	/// writes a default game.
	/// </summary>
	public static GameData savedGame {
		get {
			//check for a game
			if(_savedGame == null){
				_savedGame = new GameData();
			}
			return _savedGame;
		}
	}

	//Save Game
	public static void Save(){
		BinaryFormatter bf = new BinaryFormatter();
		// File.Create overwrites any existing save file.
		FileStream file = File.Create(Application.persistentDataPath + "/savedDataRelease.sav");
		bf.Serialize(file, savedGame);
		file.Close();
	}
	
	//Load Game
	public static void Load(){
		//if we have any data available
		if(File.Exists(Application.persistentDataPath + "/savedDataRelease.sav")){
			BinaryFormatter bf = new BinaryFormatter();
			FileStream file = File.Open(Application.persistentDataPath + "/savedDataRelease.sav", FileMode.Open);
			_savedGame = (GameData)bf.Deserialize(file);
			file.Close();
		}
	}
}
