using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Word and sentence lookups keyed case-insensitively by upper-casing both the stored keys and the
/// queried ones.
/// </summary>
public class WordDatabase : ScriptableObject {
	[SerializeField]
	private string databaseKey;
	[SerializeField]
	private WordEntry[] wordEntries;
	[SerializeField]
	private SentenceEntry[] entries;

	private Dictionary<string, WordEntry> wordMap;
	private Dictionary<string, SentenceEntry> sentenceMap;

	public string DatabaseKey {
		get { return databaseKey; }
	}

	private void OnEnable() {
		if (sentenceMap == null) {
			Initialize();
		}
	}

	private void Initialize() {
		// Dictionary.Add throws on a repeated key, so two words or two sentence keys that differ
		// only in case stop initialisation.
		if (sentenceMap == null) {
			wordMap = new Dictionary<string, WordEntry>();
			sentenceMap = new Dictionary<string, SentenceEntry>();

			if (wordEntries != null) {
				for (int i = 0; i < wordEntries.Length; i++) {
					wordMap.Add(wordEntries[i].word.ToUpper(), wordEntries[i]);
				}	
			}

			if (entries != null) {
				for (int i = 0; i < entries.Length; i++) {
					sentenceMap.Add(entries[i].key.ToUpper(), entries[i]);
				}
			}
		}
	}

	private WordEntry GetWord(string word) {
		// Maps are built lazily as well, in case a lookup runs before OnEnable.
		if (wordMap == null) {
			Initialize();
		}

		WordEntry entry;

		// A null word throws here rather than returning null.
		if (wordMap.TryGetValue(word.ToUpper(), out entry)) {
			return entry;
		}

		return null;
	}

	private SentenceEntry GetSentence(string key) {
		if (sentenceMap == null) {
			Initialize();
		}

		SentenceEntry entry;

		if (sentenceMap.TryGetValue(key.ToUpper(), out entry)) {
			return entry;
		}

		return null;
	}

	public bool GetNarratorText(string key, out string text, out int keywordIndex, out float initialDelay, out float[] timing, out AudioClip[] audios, out int[] paramAudioIndex) {
		SentenceEntry entry = GetSentence(key);

		if (entry != null) {
			// The bracket and asterisk markers are stripped from narrator text; GetPromptText
			// keeps them when measuring the keyword.
			text = entry.text.Replace("[", string.Empty).Replace("]", string.Empty).Replace("*", string.Empty);
			keywordIndex = entry.keywordIndex;
			initialDelay = entry.initialNarratorDelay;
			timing = entry.wordNarratorTimes;
			audios = entry.narratorAudios;
			paramAudioIndex = entry.parameterAudioIndex;
			return true;
		}

		text = null;
		// On a miss every out value is set to an empty default: -1 for the index, null for
		// references.
		keywordIndex = -1;
		initialDelay = 0;
		timing = null;
		audios = null;
		paramAudioIndex = null;
		return false;
	}

	public bool GetPromptText(string key, out string word, out AudioClip promptAudio) {
		SentenceEntry entry = GetSentence(key);

		if (entry != null && entry.keywordIndex >= 0) {
			int keywordIndex = entry.keywordIndex;
			// Words are split on spaces with empty entries dropped, so double spaces do not shift
			// keywordIndex.
			string[] words = entry.text.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

			if (keywordIndex < words.Length) {	
				word = words[keywordIndex];
				promptAudio = entry.promptAudio;

				int wordLength = GetWordLength(word);

				// Trailing punctuation is cut off, e.g. "[dog]," becomes "[dog]".
				if (wordLength < word.Length) {
					word = word.Substring(0, wordLength);
				}

				return true;
			} else {
				word = null;
				promptAudio = null;
				return false;
			}
		} else {
			word = null;
			promptAudio = null;
			return false;
		}
	}

	public AudioClip GetWordAudio(string word) {
		WordEntry entry = GetWord(word);

		if (entry != null) {
			return entry.audio;
		}

		return null;
	}

	/// <summary>
	/// Returns the length of the leading run of letters, digits and the marker characters [ ] *;
	/// e.g. "cat!" gives 3 and "cat" gives 3.
	/// </summary>
	public static int GetWordLength(string word) {
		int length = -1;

		for (int i = 0; i < word.Length; i++) {
			if (char.IsLetterOrDigit(word[i]) || word[i] == '[' || word[i] == ']' || word[i] == '*') {
				continue;
			} else {
				length = i;
				break;
			}
		}

		if (length == -1) {
			length = word.Length;
		}

		return length;
	}

	[Serializable]
	private class WordEntry {
		public string word;
		public AudioClip audio;
	}

	[Serializable]
	private class SentenceEntry {
		public string key;
		public string text;
		public int keywordIndex = -1;
		public float initialNarratorDelay;
		public float[] wordNarratorTimes;
		public AudioClip promptAudio;
		public AudioClip[] narratorAudios;
		public int[] parameterAudioIndex;
	}
}
