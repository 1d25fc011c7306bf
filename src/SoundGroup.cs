using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.Assertions;

#if UNITY_EDITOR
using UnityEditor;
#endif

public class SoundGroup : MonoBehaviour {
	public UnityEngine.AudioSource[] manualRegister; //Needs to use UnityEngine.AudioSource due to calm using its own AudioSource.

	public string groupName = "global";

	[Range(0.0f, 1.0f)]
	[SerializeField]
	private float volume = 1.0f;

	public bool checkForStopped = true;



	private static bool hasLoadedSettings = false;

	private static List<string> temporaryVolGroups = null;
	private static float temporaryVolume = 1.0f;
	private static int exclusivePrio = -1;
	private static int exclusivePlayingCount = 0;

	private static float exclusiveIdleTime = 0.2f;
	private static float exclusiveOtherVolume = 0.2f;
	private static float exclusiveOtherFadeTime = 0.0f;
	private static float exclusiveOtherResetTime = 0.0f;

	private const string ExclusiveJobName = "ResetExclusiveSound";


	class Group
	{
		private string name;
		private float volume = 1.0f;
		private float volumeMod = 1.0f;
		private int priority;

		private int interpolateIndex = -1;
		private int modInterpolateIndex = -1;

		private List<SoundGroup> instances;

		public Group(string name,float volume,int priority)
		{
			this.name = name;
			this.volume = volume;
			this.volumeMod = 1.0f;
			this.priority = priority;
			instances = new List<SoundGroup>();
		}

		public string Name
		{
			get
			{
				return name;
			}
		}

		public float Volume
		{
			get
			{
				return volume * volumeMod;
			}
		}
		public float UnscaledVolume
		{
			get
			{
				return volume;
			}
		}

		public float VolumeMod
		{
			get
			{
				return volumeMod;
			}
		}

		public int Priority
		{
			get
			{
				return priority;
			}
		}

		public int InterpolateIndex
		{
			get
			{
				return interpolateIndex;
			}
			set
			{
				interpolateIndex = value;
			}
		}
		
		public int ModInterpolateIndex
		{
			get
			{
				return modInterpolateIndex;
			}
			set
			{
				modInterpolateIndex = value;
			}
		}

		public int InstanceCount
		{
			get
			{
				return instances.Count;
			}
		}

		public IEnumerable<SoundGroup> Instances
		{
			get
			{
				return instances;
			}
		}

		public void AddInstance(SoundGroup instance)
		{
			instances.Add(instance);
		}

		public void RemoveInstance(SoundGroup instance)
		{
			instances.Remove(instance);
		}
		
		public void SetVolume(float volume)
		{
			this.volume = Mathf.Clamp01(volume);

			UpdateVolumes();
		}

		public void SetVolumeMod(float volumeMod)
		{
			this.volumeMod = Mathf.Clamp01(volumeMod);
			
			UpdateVolumes();
		}

		private void UpdateVolumes()
		{
			float groupVolume = volume * volumeMod;
			for (int i = 0; i < instances.Count; i++)
			{
				instances[i].SetVolume(instances[i].volume * groupVolume);
			}
		}

		public void SetPriority(int priority)
		{
			this.priority = Mathf.Clamp(priority,0,255);
		}

		public void Stop()
		{
			for (int i = 0; i < instances.Count; i++)
			{
				instances[i].Stop();
			}
		}

		public void CollectWaitingExclusive(List<SoundGroup> sounds, ref int maxExclusivePrio)
		{
			foreach (SoundGroup sound in instances)
			{
				if (sound.isWaitingExclusive)
				{
					if (priority > maxExclusivePrio)
					{
						maxExclusivePrio = priority;
						sounds.Clear();
						sounds.Add(sound);
					}
					else if (priority == maxExclusivePrio)
					{
						sounds.Add(sound);
					}
				}
			}
		}

		public void SetExclusive(bool enabled)
		{
			for (int i = 0; i < instances.Count; i++)
			{
				if (enabled != instances[i].isExclusive)
				{
					instances[i].isExclusive = enabled;
					instances[i].isWaitingExclusive = !enabled;
					if (!enabled)
					{
						SoundGroup.exclusivePlayingCount--;
					}
				}
			}
		}

		public void CollectAudioSources(List<UnityEngine.AudioSource> audioSources) //Needs to use UnityEngine.AudioSource due to calm using its own AudioSource.
		{
			for (int i = 0; i < instances.Count; i++)
			{
				instances[i].CollectAudioSources(audioSources);
			}
		}
	}

	private static Dictionary<string, Group> s_groups = new Dictionary<string, Group>();


	private UnityEngine.AudioSource[] audioSources; //Needs to use UnityEngine.AudioSource due to calm using its own AudioSource.
	private Group registeredGroup;

	private float[] awakeVolumes;

	private bool isExclusive;
	private bool isWaitingExclusive;
	private bool isQuitting;

	public float Volume
	{
		get
		{
			return volume;
		}
		set
		{
			volume = Mathf.Clamp01(value);

			float groupVolume = GetGroupVolume(groupName);
			SetVolume(volume * groupVolume);
		}
	}

	public static float ExclusiveIdleTime
	{
		get
		{
			return exclusiveIdleTime;
		}
		set
		{
			exclusiveIdleTime = Mathf.Max(value,0.0f);
		}
	}

	public static float ExclusiveOtherVolume
	{
		get
		{
			return exclusiveOtherVolume;
		}
		set
		{
			exclusiveOtherVolume = Mathf.Clamp01(value);
		}
	}

	public static float ExclusiveOtherFadeTime
	{
		get
		{
			return exclusiveOtherFadeTime;
		}
		set
		{
			exclusiveOtherFadeTime = Mathf.Max(value,0.0f);
		}
	}

	public static float ExclusiveOtherResetTime
	{
		get
		{
			return exclusiveOtherResetTime;
		}
		set
		{
			exclusiveOtherResetTime = Mathf.Max(value,0.0f);
		}
	}

	// Use this for initialization
	void Awake()
	{
		//NOTE: Not the best solution but at least it is working now.
		if (!hasLoadedSettings)
		{
			//NOTE: I load the settings before setting 'hasLoadedSettings' in case the loading code ends up creating instances that are calling this function.
			hasLoadedSettings = true;
			Reload();
		}

		//NOTE: Collect the volume of each audio source.
		if (manualRegister == null || manualRegister.Length == 0)
		{
			audioSources = GetComponentsInChildren<UnityEngine.AudioSource>();
			if (audioSources != null && audioSources.Length > 0)
			{
				awakeVolumes = new float[audioSources.Length];
				for (int i = 0; i < audioSources.Length; ++i)
				{
					awakeVolumes[i] = audioSources[i].volume;
				}
			}
		}
		else
		{
			audioSources = manualRegister;
			awakeVolumes = new float[audioSources.Length];
			for (int i = 0; i < audioSources.Length; ++i)
			{
				awakeVolumes[i] = audioSources[i].volume;
			}
		}
	}

	void OnEnable()
	{
		RegisterGroup();
	}
	
	void OnApplicationQuit()
	{
		isQuitting = true;
	}

	void OnDisable()
	{
		if (!isQuitting && isExclusive)
		{
			OnStopExclusive();
		}
		if (registeredGroup != null)
		{
			registeredGroup.RemoveInstance(this);
			registeredGroup = null;
		}
	}

	// Update is called once per frame
	void Update()
	{
		if (checkForStopped && isExclusive)
		{
			bool isStopped = true;
			for (int i = 0; i < audioSources.Length; ++i)
			{
				if (audioSources[i].isPlaying)
				{
					isStopped = false;
					break;
				}
			}
			if (isStopped)
			{
				OnStopExclusive();
			}
		}
	}

	public void RegisterGroup()
	{
		if (registeredGroup != null)
		{
			registeredGroup.RemoveInstance(this);
			registeredGroup = null;
		}
		registeredGroup = GetGroup(groupName);
		SetVolume(volume * registeredGroup.Volume);
		registeredGroup.AddInstance(this);
	}

	public void Play()
	{
		int prio = registeredGroup != null ? registeredGroup.Priority : GetGroupPriority(groupName);

		if (prio > 0)
		{
			if (prio >= exclusivePrio)
			{
				if (exclusivePlayingCount == 0)
				{
					TimedJobs.TerminateJobs(ExclusiveJobName);
				}

				bool isSamePrio = prio == exclusivePrio;
				exclusivePrio = prio;
				if (!isExclusive)
				{
					exclusivePlayingCount++;
				}
				isExclusive = true;
				isWaitingExclusive = false;

				if (!isSamePrio)
				{
					TempSetGroupVolumes(exclusiveOtherVolume, exclusivePrio);
				}
			}
			else
			{
				isExclusive = false;
				isWaitingExclusive = true;
			}
		}
		else
		{
			isExclusive = false;
			isWaitingExclusive = false;
		}

		for (int i = 0; i < audioSources.Length; i++)
		{
			if (!audioSources[i].isPlaying)
			{
				audioSources[i].Play();
			}
		}
	}

	public void Stop()
	{
		for (int i = 0; i < audioSources.Length; i++)
		{
			if (audioSources[i].isPlaying)
			{
				audioSources[i].Stop();
			}
		}
	}

	public void CollectAudioSources(List<UnityEngine.AudioSource> audioSources) //Needs to use UnityEngine.AudioSource due to calm using its own AudioSource.
	{
		if (this.audioSources != null)
		{
			audioSources.AddRange(this.audioSources);
		}
	}

	private static Group GetGroup(string groupName)
	{
		Group group;
		if (!s_groups.TryGetValue(groupName,out group))
		{
			group = new Group(groupName,1.0f,0);
			s_groups.Add(groupName,group);
		}
		return group;
	}

	public static float GetGroupVolume(string groupName)
	{
		Group group = GetGroup(groupName);
		return group.Volume;
	}

	public static float GetGroupUnscaledVolume(string groupName)
	{
		Group group = GetGroup(groupName);
		return group.UnscaledVolume;
	}

	public static void SetGroupVolume(string groupName,float groupVolume)
	{
		Group group = GetGroup(groupName);
		group.InterpolateIndex = -1;
		group.SetVolume(groupVolume);
	}

	public static void InterpolateSetGroupVolume(string groupName,float groupVolume,float interpolateTime)
	{
		Group group = GetGroup(groupName);
		TimedJobs.RunCoroutine(InterpolateGroupVolumeRoutine(group,group.UnscaledVolume,groupVolume,interpolateTime));
	}

	private static IEnumerator InterpolateGroupVolumeRoutine(Group group,float fromVolume,float toVolume,float time)
	{
		float timer = 0.0f;

		int ourInterpolateIndex = ++group.InterpolateIndex;

		while (timer < time)
		{
			//NOTE: Stop this routine if the interpolate index of the group has been changed. This can happen in the same frame
			//		that this coroutine is running, meaning that we don't want to start the interpolation at all in that case.
			if (group.InterpolateIndex != ourInterpolateIndex)
			{
				yield break;
			}

			float t = timer / time;

			group.SetVolume(Mathf.Lerp(fromVolume,toVolume,t));
			
			timer += Time.deltaTime;

			yield return null;
		}

		if (group.InterpolateIndex == ourInterpolateIndex)
		{
			group.SetVolume(toVolume);
			group.InterpolateIndex = -1;
		}
	}

	private static IEnumerator InterpolateGroupVolumeModRoutine(Group group,float fromVolumeMod,float toVolumeMod,float time)
	{
		float timer = 0.0f;
		
		int ourInterpolateIndex = ++group.ModInterpolateIndex;

		while (timer < time)
		{
			if (group.ModInterpolateIndex != ourInterpolateIndex)
			{
				yield break;
			}

			float t = timer / time;
			
			group.SetVolumeMod(Mathf.Lerp(fromVolumeMod,toVolumeMod,t));
			
			timer += Time.deltaTime;

			yield return null;
		}
		
		if (group.ModInterpolateIndex == ourInterpolateIndex)
		{
			group.SetVolumeMod(toVolumeMod);
			group.ModInterpolateIndex = -1;
		}
	}

	private static void TempSetGroupVolumes(float groupVolume,int exceptPrio)
	{
		groupVolume = Mathf.Clamp01(groupVolume);

		temporaryVolume = groupVolume;
		temporaryVolGroups = new List<string>();
		foreach (KeyValuePair<string,Group> kvp in s_groups)
		{
			if (kvp.Value.Priority >= exceptPrio)
			{
				temporaryVolGroups.Add(kvp.Key);
			}
		}

		foreach (KeyValuePair<string,Group> kvp in s_groups)
		{
			if (!temporaryVolGroups.Contains(kvp.Key))
			{
				kvp.Value.SetExclusive(false);
				if (exclusiveOtherFadeTime > 0.0f)
				{
					if (kvp.Value.VolumeMod != temporaryVolume)
					{
						TimedJobs.RunCoroutine(InterpolateGroupVolumeModRoutine(kvp.Value,kvp.Value.VolumeMod,temporaryVolume,exclusiveOtherFadeTime));
					}
				}
				else
				{
					kvp.Value.ModInterpolateIndex = -1;
					kvp.Value.SetVolumeMod(groupVolume);
				}
			}
		}
	}

	private static void TempResetGroupVolumes()
	{
		foreach (KeyValuePair<string,Group> kvp in s_groups)
		{
			if (kvp.Value.VolumeMod != 1.0f)
			{
				if (exclusiveOtherResetTime > 0.0f)
				{
					TimedJobs.RunCoroutine(InterpolateGroupVolumeModRoutine(kvp.Value,kvp.Value.VolumeMod,1.0f,exclusiveOtherResetTime));
				}
				else
				{
					kvp.Value.ModInterpolateIndex = -1;
					kvp.Value.SetVolumeMod(1.0f);
				}
			}
		}
		temporaryVolume = 1.0f;
		if (temporaryVolGroups != null)
		{
			temporaryVolGroups.Clear();
			temporaryVolGroups = null;
		}
	}

	public static int GetGroupPriority(string groupName)
	{
		Group group = GetGroup(groupName);
		return group.Priority;
	}

	public static void SetGroupPriority(string groupName,int groupPriority)
	{
		Group group = GetGroup(groupName);
		group.SetPriority(groupPriority);
	}

	public static void StopGroup(string groupName)
	{
		Group group = GetGroup(groupName);
		group.Stop();
	}

	public static string[] GetGroups()
	{
		string[] groupNames = new string[s_groups.Count];
		s_groups.Keys.CopyTo(groupNames,0);
		return groupNames;
	}

	public static void RemoveGroup(string groupName)
	{
		s_groups.Remove(groupName);
	}

	public static UnityEngine.AudioSource[] GetAllAudioSourcesInGroup(string groupName) //Needs to use UnityEngine.AudioSource due to calm using its own AudioSource.
	{
		Group group = GetGroup(groupName);
		if (group != null)
		{
			List<UnityEngine.AudioSource> audioSources = new List<UnityEngine.AudioSource>(); //Needs to use UnityEngine.AudioSource due to calm using its own AudioSource.
			group.CollectAudioSources(audioSources);
			return audioSources.ToArray();
		}
		return new UnityEngine.AudioSource[0]; //Needs to use UnityEngine.AudioSource due to calm using its own AudioSource.
	}

	public static SoundGroup[] GetAllInstancesInGroup(string groupName)
	{
		Group group = GetGroup(groupName);
		if (group != null)
		{
			List<SoundGroup> groupList = new List<SoundGroup>();
			groupList.AddRange(group.Instances);
			return groupList.ToArray();
		}
		return new SoundGroup[0];
	}

	public static void Reload()
	{
		TextAsset soundGroupTxt = Resources.Load("Settings/SoundGroups",typeof(TextAsset)) as TextAsset;
		if (soundGroupTxt != null)
		{
			Reload(soundGroupTxt.text);
		}
	}

	public static void Reload(string settings)
	{
		if (Application.isEditor && !Application.isPlaying)
		{
			s_groups.Clear();
		}
		exclusiveOtherVolume = 0.2f;
		
		string[] lines = settings.Split('\n');
		foreach (string line in lines)
		{
			if (!string.IsNullOrEmpty(line))
			{
				string[] split = line.Split(':');
				if (split.Length == 3)
				{
					string groupName = split[0];
					float groupVolume;
					if (float.TryParse(split[1],NumberStyles.Float | NumberStyles.AllowThousands,CultureInfo.InvariantCulture,out groupVolume))
					{
						int groupPrio;
						if (int.TryParse(split[2],out groupPrio))
						{
							SoundGroup.SetGroupVolume(groupName,groupVolume);
							SoundGroup.SetGroupPriority(groupName,groupPrio);
						}
						else
						{
							Debug.LogWarning("Failed to parse priority from group settings: " + split[2]);
						}
					}
					else
					{
						Debug.LogWarning("Failed to parse volume from group settings: " + split[1]);
					}
				}
				else if (split.Length == 2)
				{
					switch (split[0])
					{
						case "exclusiveIdleTime":
						{
							if (float.TryParse(split[1],NumberStyles.Float | NumberStyles.AllowThousands,CultureInfo.InvariantCulture,out exclusiveIdleTime))
							{
								exclusiveIdleTime = Mathf.Max(exclusiveIdleTime,0.0f);
							}
							else 
							{
								exclusiveIdleTime = 0.2f;
								Debug.LogWarning("Failed to parse exclusiveIdleTime from group settings: " + split[1]);
							}
							break;
						}
						case "exclusiveOtherVolume":
						{
							if (float.TryParse(split[1],NumberStyles.Float | NumberStyles.AllowThousands,CultureInfo.InvariantCulture,out exclusiveOtherVolume))
							{
								exclusiveOtherVolume = Mathf.Clamp01(exclusiveOtherVolume);
							}
							else
							{
								exclusiveOtherVolume = 0.2f;
								Debug.LogWarning("Failed to parse exclusiveOtherVolume from group settings: " + split[1]);
							}
							break;
						}
						case "exclusiveOtherFadeTime":
						{
							if (float.TryParse(split[1],NumberStyles.Float | NumberStyles.AllowThousands,CultureInfo.InvariantCulture,out exclusiveOtherFadeTime))
							{
								exclusiveOtherFadeTime = Mathf.Max(exclusiveOtherFadeTime,0.0f);
							}
							else
							{
								exclusiveOtherFadeTime = 0.0f;
								Debug.LogWarning("Failed to parse exclusiveOtherFadeTime from group settings: " + split[1]);
							}
							break;
						}
						case "exclusiveOtherResetTime":
						{
							if (float.TryParse(split[1],NumberStyles.Float | NumberStyles.AllowThousands,CultureInfo.InvariantCulture,out exclusiveOtherResetTime))
							{
								exclusiveOtherResetTime = Mathf.Max(exclusiveOtherResetTime,0.0f);
							}
							else
							{
								exclusiveOtherResetTime = 0.0f;
								Debug.LogWarning("Failed to parse exclusiveOtherResetTime from group settings: " + split[1]);
							}
							break;
						}
						default:
						{
							Debug.LogWarning("Found invalid setting type in group settings: " + split[0]);
							break;
						}
					}
				}
				else
				{
					Debug.LogWarning("Found invalid line in group settings: " + line);
				}
			}
		}
	}

	private void SetVolume(float volume)
	{
		for (int i = 0; i < audioSources.Length; i++)
		{
			audioSources[i].volume = awakeVolumes[i] * volume;
		}
	}

	private void OnStopExclusive()
	{
		if (isExclusive)
		{
			isExclusive = false;
			int prio = registeredGroup != null ? registeredGroup.Priority : GetGroupPriority(groupName);
			if (exclusivePrio == prio)
			{
				exclusivePlayingCount--;
				if (exclusivePlayingCount == 0)
				{
					if (!ResetExclusiveStatus())
					{
						TimedJobs.EnqueueJob(ExclusiveJobName,exclusiveIdleTime,TempResetGroupVolumes);
					}
				}
			}
		}
	}

	private bool ResetExclusiveStatus()
	{
		//We have no more exclusive sounds, so find the next highest sounds waiting to play.
		int maxExclusivePrio = -1;
		
		List<SoundGroup> sounds = new List<SoundGroup>();

		foreach (KeyValuePair<string,Group> kvp in s_groups)
		{
			if (kvp.Value.Priority > 0)
			{
				kvp.Value.CollectWaitingExclusive(sounds,ref maxExclusivePrio);
			}
		}
		
		//NOTE: I have to make a separate list here and filter out the groups based on the max prio *before*
		//		running the exclusive process over the groups. This is because 'SetExclusive' can turn off
		//		group instances, resulting in the volume being reset too early if we run 'SetExclusive'
		//		before filtering.
		if (maxExclusivePrio >= 0)
		{
			temporaryVolGroups = new List<string>();
			foreach(KeyValuePair<string,Group> kvp in s_groups)
			{
				if (kvp.Value.Priority >= maxExclusivePrio)
				{
					temporaryVolGroups.Add(kvp.Key);
				}
			}
		}
		else
		{
			temporaryVolGroups = null;
		}
		
		exclusivePrio = maxExclusivePrio;
		exclusivePlayingCount = 0;
		
		//If we have sounds waiting, one or more should start playing.
		if (maxExclusivePrio >= 0)
		{
			foreach (SoundGroup sound in sounds)
			{
				sound.isExclusive = true;
				sound.isWaitingExclusive = false;
				exclusivePlayingCount++;
			}
			
			TempSetGroupVolumes(SoundGroup.ExclusiveOtherVolume,exclusivePrio);
			return true;
		}

		return false;
	}

	public void SetVolume(float newVolume,float groupVolume)
	{
		volume = Mathf.Clamp01(newVolume);
		SetVolume(volume * groupVolume);
	}


}
