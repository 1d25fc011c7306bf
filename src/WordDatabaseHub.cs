using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Maps each WordDatabase by its upper-cased DatabaseKey; a repeated key throws during
/// initialisation.
/// </summary>
public class WordDatabaseHub : ScriptableObject {
	[SerializeField]
	private WordDatabase[] databases;

	private Dictionary<string, WordDatabase> databaseMap;

	private void OnEnable() {
		if (databaseMap == null) {
			Initialize();
		}
	}

	private void Initialize() {
		if (databaseMap == null) {
			databaseMap = new Dictionary<string, WordDatabase>();

			if (databases != null) {
				for (int i = 0; i < databases.Length; i++) {
					// A null array element throws here when its key is read.
					databaseMap.Add(databases[i].DatabaseKey.ToUpper(), databases[i]);
				}
			}
		}
	}

	public WordDatabase GetDatabase(string key) {
		if (databaseMap == null) {
			Initialize();
		}

		WordDatabase database;

		if (databaseMap.TryGetValue(key.ToUpper(), out database)) {
			return database;
		}

		return null;
	}

	/// <summary>
	/// Returns the serialized array itself, so callers that change it change the hub.
	/// </summary>
	public WordDatabase[] GetAllDatabases() {
		return databases;
	}
}
