/*
 * Runs a keyboard reaction game as a state machine that Update drives through the shared static
 * gameState. Once key 0 or 1 picks left or right mode, each round picks a random target from 1 to
 * 9, flickers that target's panel and moves the bone until it falls below a height limit. A
 * matching digit key counts as a bite, any other digit counts as wrong, and a fall ends the round;
 * each of these paths returns to waiting. OnGUI draws the speed and volume sliders and the score
 * line, and its button opens a result window that holds the game in the end state until restart
 * resets the counters.
 */
using UnityEngine;


public class Main : MonoBehaviour {
    public const int STATE_SET=0;
    public const int STATE_WAITING=1;
    public const int STATE_DROP=2;
    public const int STATE_END=3;
    public const int STATE_START=4;
	public const int STATE_BITE=5;
	public const int STATE_WRONG=6;
	
	public const int MODE_LEFT = 0;
	public const int MODE_RIGHT = 1;
	
	/// <summary>
	/// Frame rate for DrawAnimation: at 2, each picture stays for 0.5 s.
	/// </summary>
	private static float fps = 2;
    /// <summary>
    /// DropBone replaces this with 1 / timeWaiting on every call before using it.
    /// </summary>
    private static float speed = 0.2f;

    public Object[] boneNum;

    public Object[] bitePic;

    public Object[] waitPic;

    public Object[] boneBitePic;

    public GameObject[] panel;

    public GameObject bone;

    public GameObject bgWall;

    public GUIText msgText;

    public FlashAnimScript flgStart;

    public FlashAnimScript flgEnd;

    /// <summary>
    /// Shared picture index for DrawAnimation; InitBone, the drop loop and the bite state reset it.
    /// </summary>
    public static int nowFrame;

    public static float timeFirstFrame;

    public static float time;

    public static float flashtime;

    public GUISkin skin;

    private float bottomSize;

    private float screenWidth;

    private float screenMid;

    /// <summary>
    /// Set by the slider between 0.1 and 20; larger values slow the bone, because DropBone moves it
    /// at 1 / timeWaiting.
    /// </summary>
    public static float timeWaiting = 5;

    /// <summary>
    /// Holds one of the STATE_ constants; Update writes it, and so do OnGUI's result window and its
    /// restart button.
    /// </summary>
    public static int gameState;

    public Vector3 startPos;

    public bool bgameStart = true;

    public int Mode;

	private static string msg = string.Empty;

    public AudioSource bgMusic;

    public AudioSource sucMic;

    public AudioSource failMic;

    public AudioSource inMic;

    public AudioSource outMic;

    public AudioSource hitMic;

    public AudioSource biteMic;

    /// <summary>
    /// Current target: 0 before the first round, then 1 to 9. It is used as the panel index randNum
    /// - 1, so panel needs at least nine entries.
    /// </summary>
    private static int randNum;

    private static int oldNum;

    /// <summary>
    /// DropBone sets this when the bone falls below the limit and InitBone clears it; it is read at
    /// the start of the next drop frame.
    /// </summary>
    private static bool dropOut;

    public bool bPause;

    public bool bWinShow;

    private Rect winRc;

    private float left;

    private float top;

    public static bool isnum;

    /// <summary>
    /// numBite counts matches, numComplete counts answered rounds (bites or wrong keys, not falls),
    /// and numTotal counts started rounds.
    /// </summary>
    public static int numBite;

    public static int numTotal;

    public static int numComplete;

    /// <summary>
    /// Target number from the last digit key released in the drop state, or -1 for none; in right
    /// mode the stored number is mirrored.
    /// </summary>
    public static int msgReceive;

    public string   str;
    public string   str1;
    public string   str2;
    public string   str3;
    public string   str4;
    public string   str5;
    public string   str6;
    public string   str7;
    public string   str8;
    public string   str9;
    public string   str10;
    public string   str11;
    public string   str12;
    public string   str13;
    public string   str14;
    public string   str15;

    private void Awake(){
        gameState = STATE_SET;
        dropOut = false;
        bPause = false;
        bgMusic.volume = 0.15f;
        msgReceive = -1;
    }

    private void Start() {
        // Top-left corner that centers the 200 by 150 result window drawn in OnGUI; it is set only
        // in Start and not recomputed on resize.
        left = (Screen.width - 200f) / 2f;
        top = (Screen.height - 150f) / 2f;
        screenWidth = Screen.width;
        // The result button's left edge is placed at screenMid, so the button starts at the center
        // instead of being centered on it.
        screenMid = screenWidth / 2;
    
        startPos = new Vector3(-0.457f, 1.6f, 5);
    }

    private void OnGUI()
    {
        // Read on every GUI call, unlike screenWidth, so the bottom bar follows changes in screen
        // height.
        bottomSize = Screen.height;
        GUI.skin.label.normal.textColor = new Color(0.18f,0.267f,0.863f,1.5f);
        GUI.Label(new Rect(10, bottomSize-32, 50, 50), str);
        // The 0.1 lower bound keeps timeWaiting positive, so 1 / timeWaiting in DropBone stays
        // finite.
        timeWaiting = GUI.HorizontalSlider(new Rect(45, bottomSize-26, 100, 30),timeWaiting, 0.1f, 20);
        GUI.Label(new Rect(145, bottomSize-32, 70, 30), str1+(System.Math.Round(timeWaiting,1)).ToString()+str2);

        GUI.Label(new Rect(screenWidth-210, bottomSize-32, 240, 50), str14 + numBite.ToString() + "   " + str3 + numTotal.ToString());

        GUI.Label(new Rect(210, bottomSize-32, 50, 50), str10);
        bgMusic.volume = GUI.HorizontalSlider(new Rect(240, bottomSize - 26, 50, 30), bgMusic.volume, 0, 1f);

        CheckButton();

        // OnGUI runs after Update each frame. Forcing STATE_END here makes every Update see the
        // end state and return to waiting, so the key check that starts a round is never reached
        // until the window's restart button clears bWinShow.
        if (bWinShow) {
            if (randNum != 0) {
                panel[randNum-1].GetComponent<Renderer>().enabled = true;
            }
            gameState = STATE_END;
            GUI.skin = skin;
            winRc = GUI.Window(0, new Rect(left, top, 200, 150), ShowMsg,string.Empty);
        }
    }

    private void Update() {
        print(Time.frameCount);
        switch (gameState) {
            case STATE_SET:
                gameState = STATE_WAITING;
                break;
            case STATE_WAITING:
                 msg = str14;

                flgStart.status = FlashAnimStatus.STATE_RUNING;
                flgEnd.status = FlashAnimStatus.STATE_NONE;
                bgWall.GetComponent<Renderer>().material.mainTexture = (Texture)waitPic[0];
                // Key 0 (left mode) is honored only while bgameStart is true; key 1 (right mode)
                // is always honored.
                if (bgameStart) {
                    if (Input.GetKeyUp(KeyCode.Alpha0) || Input.GetKeyUp(KeyCode.Keypad0)) {
                        msg = string.Empty;
                        Mode = MODE_LEFT;
                        flgStart.status = FlashAnimStatus.STATE_NONE;
                        gameState = STATE_START;
                    }
                } 
				
				if (Input.GetKeyUp(KeyCode.Alpha1) || Input.GetKeyUp(KeyCode.Keypad1)) {
				   	msg = string.Empty;
				   	Mode = MODE_RIGHT;
                    flgStart.status = FlashAnimStatus.STATE_NONE;
					gameState = STATE_START;
				}
                break;
            case STATE_START:
                oldNum = randNum;
                // Range with int arguments excludes the upper bound, which gives 1 to 9. The loop
                // rerolls until the value differs from the last target; on the first round oldNum
                // is 0, so no reroll happens.
                randNum = UnityEngine.Random.Range(1, 10);
                while (oldNum == randNum) {
                    randNum = UnityEngine.Random.Range(1, 10);
                }
                InitBone(randNum);
                // Skipped on the first round; otherwise the previous target's panel is shown again
                // with the first boneBitePic texture.
                if (oldNum != 0) {

                    panel[oldNum-1].GetComponent<Renderer>().enabled = true;
                    panel[oldNum-1].GetComponent<Renderer>().material.mainTexture = (Texture)boneBitePic[0];
                }
                // Stopping first makes Play restart the clip from the beginning; every sound below
                // follows the same pattern.
                if (outMic.isPlaying) {
                        outMic.Stop();
                }
                outMic.Play();
                numTotal++;
                gameState = STATE_DROP;
                break;
            case STATE_DROP:
                if (!dropOut) {                   
                    // Loops the wall through the first waitPic pictures: once DrawAnimation raises
                    // nowFrame to 2, it is set back to 0, the cycle restarts and a new
                    // timeFirstFrame is taken.
                    if (nowFrame < 2) {
                        DrawAnimation(waitPic, bgWall);
                    }
                    if (nowFrame >= 2) {
                        nowFrame = 0;
                    }
                
                    DropBone();
                 
                    CheckKey();

                    FlickObject(panel[randNum - 1]);                    

                    // A dropOut that DropBone sets this frame is acted on only next frame, so a
                    // key released on the frame the bone falls still scores. For example, target 4
                    // in right mode needs key 6, because CheckKey stores 10 - 6 = 4.
                    if(msgReceive == randNum) {
                        numBite++;
                        numComplete++;
                        if (sucMic.isPlaying) { 
                            sucMic.Stop(); 
                        }
                        sucMic.Play();  
                        if (biteMic.isPlaying) { 
                            biteMic.Stop();
                        }
                        biteMic.Play();                  
                        nowFrame = 0;
                        gameState = STATE_BITE;
                    } else if (msgReceive != -1){
                        if (failMic.isPlaying) {
                            failMic.Stop();
                        }
                        failMic.Play();
                        gameState = STATE_WRONG;
                    }
                } else {
                    if (inMic.isPlaying) { 
                            inMic.Stop();
                    }
                    inMic.Play();
                    gameState = STATE_END;
                }
                // Cleared on every drop frame, so each key release is judged once and does not
                // carry into a later round.
                msgReceive = -1;
                break;
            case STATE_BITE:
                flgStart.status = FlashAnimStatus.STATE_NONE;
                flgEnd.status = FlashAnimStatus.STATE_RUNING;

                panel[randNum - 1].GetComponent<Renderer>().enabled = true;
                panel[randNum - 1].GetComponent<Renderer>().material.mainTexture = (Texture)boneBitePic[1];
                // Plays bitePic on the wall. nowFrame was set to 0 on the match, so DrawAnimation
                // takes timeFirstFrame on the first bite frame. The state ends once two picture
                // steps have passed and more than 0.2 s has elapsed since that first frame.
                if (nowFrame < 2) {
                    DrawAnimation(bitePic, bgWall);
                }
                if (nowFrame >= 2 && Time.time - timeFirstFrame > 0.2f) {                                    
                        nowFrame = 0;
                        msg = str15;
                        if (hitMic.isPlaying) { 
                                hitMic.Stop();
                        }
                        hitMic.Play();
                        gameState = STATE_WAITING;
                        bPause = false;
                }
                break;
            // Unlike the bite state, a wrong answer returns to waiting within one frame and marks
            // the target with the third boneBitePic texture.
            case STATE_WRONG:
                flgStart.status = FlashAnimStatus.STATE_NONE;
                flgEnd.status = FlashAnimStatus.STATE_RUNING;
                msg = str15;

                panel[randNum - 1].GetComponent<Renderer>().enabled = true;
                panel[randNum - 1].GetComponent<Renderer>().material.mainTexture = (Texture)boneBitePic[2];
                numComplete++;
                if (hitMic.isPlaying) { 
                        hitMic.Stop();
                }
                hitMic.Play();
                gameState = STATE_WAITING;
                bPause = false;
                break;
            // Reached when the bone falls, and on every frame while the result window is open; in
            // that case bWinShow suppresses the hit sound, which would otherwise restart every
            // frame.
            case STATE_END:
                flgStart.status = FlashAnimStatus.STATE_NONE;
                flgEnd.status = FlashAnimStatus.STATE_RUNING;
                msg = str15;

                bgWall.GetComponent<Renderer>().material.mainTexture = (Texture)waitPic[1];
                if (randNum != 0) {
                    panel[randNum - 1].GetComponent<Renderer>().enabled = true;
                    panel[randNum - 1].GetComponent<Renderer>().material.mainTexture = (Texture)boneBitePic[2];
                }
                if (!bWinShow) {
                    if (hitMic.isPlaying) { 
                            hitMic.Stop();
                    }
                    hitMic.Play();
                }
                gameState = STATE_WAITING;
                bPause = false;
                break;
            default:
                // Reached only if gameState holds a value other than the seven STATE_ constants;
                // it starts a round unless bPause is set.
                if (!bPause) {
                    gameState = STATE_START;
                }

                break;
        }
    }

    /// <summary>
    /// Shows the bone at startPos and clears nowFrame and dropOut for a new round; index is not
    /// read.
    /// </summary>
    private void InitBone(int index) {
        DisplayObject(bone);
        nowFrame = 0;
        bone.transform.position = startPos;
        dropOut = false;
    }

    /// <summary>
    /// Moves the bone along its local forward axis at 1 / timeWaiting units per second, for example
    /// 0.2 with the default 5. Once its world height drops below 0.4, the bone is hidden, put back
    /// at startPos and dropOut is set.
    /// </summary>
    private void DropBone() {
        speed = 1 / timeWaiting;
        bone.transform.Translate(Vector3.forward * Time.deltaTime * speed);

        if (bone.transform.position.y < 0.4) {
            bone.GetComponent<Renderer>().enabled = false;
            bone.transform.position = startPos;
            dropOut = true;
        }
    }

    /// <summary>
    /// Advances nowFrame every 1 / fps seconds (0.5 s) using the shared static time, which is
    /// zeroed on each step. It draws tex[nowFrame] while the index is in range. On frame 0 it also
    /// shows go and stamps timeFirstFrame for the bite state's minimum delay; callers reset
    /// nowFrame to loop or finish.
    /// </summary>
    private void DrawAnimation(Object[] tex,GameObject go) {
        if (nowFrame == 0) {
            DisplayObject(go);
            timeFirstFrame = Time.time;
         } 
        time += Time.deltaTime;
     
        if (time >= 1 / fps) {                 
            nowFrame++;         
            time = 0;     
        }     
     
        if (nowFrame < tex.Length) {                
          go.GetComponent<Renderer>().material.mainTexture = (Texture)tex[nowFrame];       
        } 
    }

    private void DisplayObject(GameObject go) {
        go.GetComponent<Renderer>().enabled = true;
    }

    private void HideObject(GameObject go) {
        go.GetComponent<Renderer>().enabled = false;
    }

    /// <summary>
    /// Blinks go on a 0.8 s cycle: hidden while flashtime is below 0.4, shown up to 0.8, then
    /// flashtime resets while the object stays shown that frame. flashtime is static and carries
    /// over between rounds.
    /// </summary>
    private void FlickObject(GameObject go) {
        flashtime+=Time.deltaTime;
        if (flashtime < 0.4f) {
            go.GetComponent<Renderer>().enabled = false;
        } else if(flashtime < 0.8f) {
            go.GetComponent<Renderer>().enabled = true;
        } else {
          flashtime =0;
        }
    }

    /// <summary>
    /// Maps a released digit key from 1 to 9 to msgReceive. Left mode keeps the digit and right
    /// mode mirrors it to 10 - digit, so 5 is the same in both modes. If several digits are
    /// released in one frame, the highest one wins, because it is checked last.
    /// </summary>
    private void CheckKey() {
        if (Input.GetKeyUp(KeyCode.Alpha1) || Input.GetKeyUp(KeyCode.Keypad1)) {			
		    if(Mode == MODE_LEFT){
				   msgReceive = 1;
			}else{
				   msgReceive = 9;
			}
			isnum = true;
        }

        if (Input.GetKeyUp(KeyCode.Alpha2) || Input.GetKeyUp(KeyCode.Keypad2)) {
			if(Mode == MODE_LEFT){
				   msgReceive = 2;
			}else{
				msgReceive = 8;	
			}	
            isnum = true;
        }

        if (Input.GetKeyUp(KeyCode.Alpha3) || Input.GetKeyUp(KeyCode.Keypad3)) {
          	if(Mode == MODE_LEFT){
				   msgReceive = 3;
			}else{
				   msgReceive = 7;
			}
            isnum = true;
         }

        if (Input.GetKeyUp(KeyCode.Alpha4) || Input.GetKeyUp(KeyCode.Keypad4)) {
			if(Mode == MODE_LEFT){
				   msgReceive = 4;
			}else{
				   msgReceive = 6;
			}
            isnum = true;
        }

        if (Input.GetKeyUp(KeyCode.Alpha5) || Input.GetKeyUp(KeyCode.Keypad5)) {
			if(Mode == MODE_LEFT){
				   msgReceive = 5;
			}else{
				   msgReceive = 5;
			}
            isnum = true;
        }

        if (Input.GetKeyUp(KeyCode.Alpha6) || Input.GetKeyUp(KeyCode.Keypad6)) {
         	if(Mode == MODE_LEFT){
				   msgReceive = 6;
			}else{
				   msgReceive = 4;
			}
            isnum = true;
        }

        if (Input.GetKeyUp(KeyCode.Alpha7) || Input.GetKeyUp(KeyCode.Keypad7)) {
         	if(Mode == MODE_LEFT){
				   msgReceive = 7;
			}else{
				   msgReceive = 3;
			}
            isnum = true;
        }

        if (Input.GetKeyUp(KeyCode.Alpha8) || Input.GetKeyUp(KeyCode.Keypad8)) {
         	if(Mode == MODE_LEFT){
				   msgReceive = 8;
			}else{
				   msgReceive = 2;
			}
            isnum = true;
         }

        if (Input.GetKeyUp(KeyCode.Alpha9) || Input.GetKeyUp(KeyCode.Keypad9)) {
          	if(Mode == MODE_LEFT){
				   msgReceive = 9;
			}else{
				   msgReceive = 1;
			}
            isnum = true;
        }
    }

    /// <summary>
    /// Only opens the result window; the window's restart button closes it.
    /// </summary>
    private void CheckButton() {
        if (GUI.Button(new Rect(screenMid, bottomSize-30, 50, 20), str6)) {
            if (!bWinShow) {
                bWinShow = true;
            }  
        }
    }

    /// <summary>
    /// Draws the bite, answered and total counts beside their label strings. The restart button
    /// zeros all three counters, closes the window and returns to waiting; the other button calls
    /// Application.Quit.
    /// </summary>
    private void ShowMsg(int id) {
        GUIStyle style  = new GUIStyle();
        style.fontSize = 14;
        style.normal.textColor = new Color(0.18f,0.267f,0.863f,1.5f);
        GUI.Label(new Rect(50, 35, 80, 30), str14, style);
        GUI.Label(new Rect(135, 35, 50, 30), numBite.ToString(), style);
        GUI.Label(new Rect(50, 60, 80, 30), str15, style);
        GUI.Label(new Rect(135, 60, 50, 30), numComplete.ToString(), style);

        GUI.Label(new Rect(50, 85, 80, 30), str3, style);
        GUI.Label(new Rect(135, 85, 50, 30), numTotal.ToString(), style);

        if (GUI.Button(new Rect(20, 110, 70, 25), str5)) {
            numBite = 0;
            numComplete = 0;
            numTotal = 0;
            bWinShow = false;
            gameState = STATE_WAITING;
        }
        if (GUI.Button(new Rect(110, 110, 70, 25), str7)) {
            Application.Quit();        
        }
    }
}
