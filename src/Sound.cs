/*
 * Plays background music on one looping AudioSource, plays short effects through the same source
 * with PlayOneShot, and plays looped effects on a pool of extra AudioSources. All of these sources
 * sit on audioObj, which is instantiated once from the Audio prefab under path and passed to
 * DontDestroyOnLoad in Start. Byte keys map to clip names through names, and clips load from
 * Resources at path plus that name. openMusic and openSound are checked before playback starts,
 * and PauseLooper and ContinueLooper remember in sound_toggle which looping sources were playing.
 */
using UnityEngine;
using System.Collections.Generic;

public class Sound : MonoBehaviour {
	//BGMusic
	public const byte BUTTON = 0;
	public const byte OPEN = 1;
	
	//Sound
	//player
	public const byte TRAIL = 2;
	public const byte LASER = 3;
	public const byte SHOT = 4;
	
	//enemy
	public const byte BOMB = 5;
	public const byte BOMB_BOSS = 105;
	public const byte SWISHIN = 6;
	public const byte SWISHOUT = 7;
	
	//item
	public const byte MONEY = 8;
	public const byte WARING = 9;
	//others
	public const byte SCENE = 10;
	public const byte ANGER_ADD=11;
	public const byte TWO_PHASE_GO = 12;
	
	public const byte WIN = 13;
	public const byte DEATH = 14;
	
	public const byte ANGER1=15;
	public const byte ANGER2=16;
	public const byte ANGER3=17;
	
	public const byte SHIELD=18;
	
	public const byte UPGRADE=19;
	public const byte UNLOCK=20;
	
	public const byte STATISTICS=21;
	
	public const byte SELECT=22;
	
	public const byte LOTTERY_GOLD = 23;
	public const byte LOTTERY_TURNTABLE = 24;

	private static List<AudioSource> audioPlayers=new List<AudioSource>();
	public static bool isFast=false;
	//拖曳到最外層的Audio
	private static string path;
	public static GameObject audioObj;
	private static AudioSource soundPlayer;
	
	private static string bgName;
	private static string loopName;
	
	public static bool openMusic=true;
	public static bool openSound=true;
	public static float volumeMusic=100;
	public static float volumeSound=100;
	//音效 字典  
	public static Dictionary<byte,string> names=new Dictionary<byte, string>();
	public static Dictionary<string,AudioClip> audioClips=new Dictionary<string, AudioClip>();
	
	static bool[] sound_toggle;


	void Awake(){
		// names is static, so only the first Awake fills it; when isFast is set, it holds only
		// scene, open, bomb and boss death.
		if (names.Count==0) {
			if(!isFast){
				names.Add(TRAIL,"trail");
				names.Add(LASER,"laser");
				names.Add(SHOT,"shot");
				names.Add(WARING,"waring");
				names.Add(SWISHIN,"swishin");
				names.Add(SWISHOUT,"swishout");
				names.Add(BUTTON,"button");
				names.Add(WIN,"win");
				names.Add(MONEY,"money");
				names.Add(DEATH,"death");
				names.Add(ANGER1,"anger 1");
				names.Add(ANGER2,"anger 2");
				names.Add(ANGER3,"anger 3");
				names.Add(SHIELD,"shield");	
				names.Add(UPGRADE,"upgrade");
				names.Add(UNLOCK,"unlock");
				names.Add(STATISTICS,"statistics");
				names.Add(SELECT,"select");
				names.Add(LOTTERY_GOLD,"lottery gold");
				names.Add(LOTTERY_TURNTABLE,"lottery turntable");
			}
			
			names.Add(SCENE,"scene");	
		
		
			{//boss stage only
				names.Add(OPEN,"open");	
				names.Add(BOMB,"bomb");	
				names.Add (BOMB_BOSS,"boss death");
			}
		}
	}
	
	void Start() {
		// Make the GameObject persistent over several scenes
		DontDestroyOnLoad(audioObj);
	}
	public static void Create()
	{
		Create(FilePath.sound);
	}
	public static void Create(string path)
	{
		// Runs Init only while audioObj is null, so repeated calls keep the existing audio object
		// and path.
		if(!audioObj)
		{
			Sound.path=path;
			Init();
		}
	}
	
	public static void Init()
	{
		// soundPlayer is added after instantiation and carries the music, looping at half volume.
		GameObject go=Resources.Load(path+"Audio") as GameObject;
		audioObj=GameObject.Instantiate(go) as GameObject;
		soundPlayer=audioObj.AddComponent<AudioSource>();
		soundPlayer.loop=true;
		soundPlayer.volume=0.5f;
	}
	#region BGM
	public static void PlayMusic(byte key){
		string value;
		if (names.TryGetValue(key,out value)) {
			PlayMusic(value);
		}
	}
	
	public static void PlayMusic(string name){
		// The same name while playing is a no-op; a new name swaps the clip even when music is
		// off, so Continue can start it later.
		if (bgName==name) {
			if(soundPlayer.isPlaying){
				return;
			}
		}else{
			soundPlayer.clip=Resources.Load(path+name) as AudioClip;
			bgName=name;
		}
		if(!openMusic){
			return;
		}

		soundPlayer.Play();
	}

	public static void Continue(){
		if (openMusic&&soundPlayer.clip) {
			soundPlayer.Play();
		}
		ContinueLooper();
	}
	
	public static void Pause(){
		// Loopers are paused only together with playing music; if the music source is idle, they
		// keep running.
		if (soundPlayer.isPlaying) {
			soundPlayer.Pause();
			PauseLooper();
		}
	}
	#endregion
	
	
	#region Looper
	public static void PlayLooper(int key){
		// Convert.ToByte throws OverflowException for keys outside 0 to 255.
		PlayLooper(System.Convert.ToByte(key));
	}
	public static void PlayLooper(byte key){
		PlayLooper(key,true);
	}
	public static void PlayLooper(int key,bool loop){
		PlayLooper(System.Convert.ToByte(key),loop);
	}
	public static void PlayLooper(byte key,bool loop){
		string value;
		if (names.TryGetValue(key,out value)) {
			PlayLooper(value,loop);
		}
	}
	public static void PlayLooper(string name){
		PlayLooper(name,true);
	}
	
	public static void PlayLooper(string name,bool loop){
		AudioSource sound;
		// A source that already holds this clip is reused and left alone if it is playing;
		// otherwise an idle or new source gets the clip loaded from Resources.
		if (GetAudioSource(name,out sound)) {
			if(sound.isPlaying){
				return;
			}
		}else{
			sound.clip=Resources.Load(path+name) as AudioClip;
		}
		// With sound off the clip is still assigned, so a later call made with openSound true
		// starts it.
		if (!openSound) {
			return;
		}
		sound.loop=loop;
		sound.Play();
	}
	
	public static void ContinueLooper(){
		for (int i = 0; i < audioPlayers.Count; i++) {
			AudioSource audioSource=audioPlayers[i];
			// Resumes only sources marked as playing by the last PauseLooper, once; sources added
			// since then have no flag, and a StopLooper clears the marks.
			if(audioSource&&!audioSource.isPlaying&&sound_toggle!=null&&i<sound_toggle.Length&&sound_toggle[i]){
				audioSource.Play();
			}
		}
		sound_toggle=null;
	}
	
	public static void PauseLooper(){
		int num=audioPlayers.Count;
		sound_toggle=null;
		// Index i mirrors audioPlayers[i], so the pool must not be reordered between a pause and a
		// continue.
		sound_toggle=new bool[num];
		for (int i = 0; i < audioPlayers.Count; i++) {
			AudioSource audioSource=audioPlayers[i];
			
			if(audioSource){
				if(audioSource.isPlaying){
					sound_toggle[i]=true;
					audioSource.Pause();
				}
				
			}	
		}
	}
	public static void PauseLooper(byte key){
		string soundName;
		if(!names.TryGetValue(key,out soundName)){
			return;
		}
		AudioSource audioSource;
		if (GetAudioSource(soundName,out audioSource)) {
			audioSource.Pause();
		}
	}

	
	public static void StopLooper(){
		
		sound_toggle=null;
		foreach (AudioSource audioSource in audioPlayers) {
			if (audioSource && audioSource.isPlaying) {
				audioSource.Stop();
			}	
		}
	}
	#endregion
	
	private static AudioClip LoadSound(string name){
		// Caches each clip by name, including a null result for a missing file, and leaves the
		// clip in tempAudioClip for PlaySound.
		if (!audioClips.TryGetValue(name,out tempAudioClip)) {
			tempAudioClip=Resources.Load(path+name) as AudioClip;
			audioClips.Add(name,tempAudioClip);
		}
		return tempAudioClip;
	}
	private static AudioClip LoadSound(byte key){
		string fileName;
		if (names.TryGetValue(key,out fileName)) {			
			return LoadSound(fileName);
		}
		return null;
	}
	
	private static AudioSource GetAudioSource(){
		// Returns the first idle pooled source, or else adds a new AudioSource to audioObj, so the
		// pool only grows.
		foreach (AudioSource audioSource in audioPlayers) {
			if (!audioSource.isPlaying) {
				return audioSource;
			}
		}
		AudioSource source=audioObj.AddComponent<AudioSource>();
		audioPlayers.Add(source);
		return source;
	}
	
	private static bool GetAudioSource(string clipName,out AudioSource audioSource){
		foreach (AudioSource source in audioPlayers) {
			// Matches the loaded clip's own name against clipName; with no match it hands back a
			// free source and returns false.
			if (source.clip && source.clip.name.Equals(clipName)) {
				audioSource=source;
				return true;
			}
		}
		audioSource=GetAudioSource();
		return false;
	}

	#region SoundPlayer
	private static AudioClip tempAudioClip=null;
	public static void PlaySound(string name){
		PlaySound(name,1);
	}
	public static void PlaySound(string name,float volumeScale){
		if(!openSound){
			return;
		}
		// The return value is not used: PlaySound reads the clip from tempAudioClip, which
		// LoadSound sets.
		Sound.LoadSound(name);
		soundPlayer.PlayOneShot(tempAudioClip,volumeScale);
	}
	public static void PlaySound(int key){
		PlaySound(System.Convert.ToByte(key));
	}
	public static void PlaySound(byte key){
		string val;
		if (names.TryGetValue(key,out val)) {
			PlaySound(val);
		}
	}

	public static void PlaySound(byte key,float vomuleScale){
		string val;
		if (names.TryGetValue(key,out val)) {
			PlaySound(val,vomuleScale);
		}
	}
	#endregion
	
	public static void SetMusic(bool open){
		openMusic=open;
		if(open){
			Continue();
		}else{
			Pause();
		}
	}
	public static void SetSound(bool open){
		// Only affects later calls; sources that are already playing keep playing.
		openSound=open;
	}

	public static void Free(){
		// Drops only the cached effect clips; the source pool and the current music clip stay.
		audioClips.Clear();
	}
}
