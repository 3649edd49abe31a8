/*
 * Runs a tap-to-shoot basketball round: Start sizes the on-screen layout, reads saved prefs and
 * places the ball, and Update fires the shot, detects a basket and drives the follow camera.
 * AlignCamera aims the camera from the ball at the hoop, sets the launch angle and restarts the
 * Count sweep that OnGUI draws as the aim bar. A tap on the ball turns the sweep position into a z
 * offset on the aim point, launches with BallisticVel, then starts a coroutine that respawns the
 * ball, which calls AlignCamera again. Mode 0 respawns at random court spots. Mode 1 keeps a ball
 * count and score, and moves the spot back half a metre after each make.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public class GameScript : MonoBehaviour
{
    private Transform cameraTarget;
    private Transform ball;
    private float shootAngle;
    private bool enteredTarget;
    public Material[] skyBoxes;
    public Transform particles;
    private bool followBall;
    private Vector3 velocity;
    private float smoothTime;
    private Vector3 followTo;
    public Texture[] aimTextures;
    private bool countingUp;
    /// <summary>
    /// Position of the aim sweep, from 0 to 50 and back; it indexes aimTextures, so that array
    /// needs at least 51 entries.
    /// </summary>
    private int aimCount;
    private float aimInterval;
    private float screenWidth;
    private float screenHeight;
    private float aimHeight;
    private float ballToBasketDistance;
    private bool readyToShoot;
    public Transform ballTarget;
    private float distanceInMeters;
    public Material ballMaterial;
    public Texture[] ballTextures;
    private float distanceLabelWidth;
    private float distanceLabelHeight;
    private float distanceLabelX;
    private float distanceLabelY;
    public GUIStyle distanceLabelStyle;
    /// <summary>
    /// Read from the "game_mode" pref: 0 respawns the ball at random spots with no count, and 1
    /// runs the counted distance mode.
    /// </summary>
    private int gameMode;
    /// <summary>
    /// Current shot distance in metres for mode 1. It is kept across spawns, so the half-metre
    /// steps in SpawnPlusMeters and SpawnExactMeters add up.
    /// </summary>
    private float radius;
    private float radiusInUnits;
    private int ballCount;
    public Texture ballTexture;
    private float ballWidth;
    private float ballY;
    public GUIStyle ballCountStyle;
    private float ballCountWidth;
    private float ballCountHeight;
    private float ballCountX;
    public GUIStyle scoreLabelStyle;
    private float scoreLabelX;
    private float scoreLabelWidth;
    private int score;
    private bool gameOver;
    private bool showPlusOne;
    public GUIStyle pauseStyle;
    private float pauseX;
    private float pauseY;
    private float pauseWidth;
    private bool pauseGame;
    public GUIStyle resumeStyle;
    private float resumeY;
    public GUIStyle mainMenuStyle;
    private float mainMenuY;
    private float buttonX;
    private float buttonWidth;
    private float buttonHeight;
    public Texture[] gameOverTextures;
    private float gameOverWidth;
    private float gameOverX;
    private float gameOverY;
    private int gameOverFrame;
    public AudioClip basketAudio;
    public Transform showAd;
    /// <summary>
    /// Saved count of rounds started. It is raised once per Start, and game over in mode 1 spawns
    /// showAd when it is a multiple of 3.
    /// </summary>
    private int adCounter;
    private AudioSource music;
    public GameScript()
    {
        // The SmoothDamp velocity is passed by ref in Update and carries over from frame to frame,
        // so it starts at zero.
        velocity = Vector3.zero;
        smoothTime = 0.4f;
    }

    public virtual void Start()
    {
        gameOver = false;
        showPlusOne = false;
        pauseGame = false;
        // All HUD rectangles scale from the screen width. With a width of 1000, the aim bar is
        // about 117 high, the distance label is 300×60 at x 350 just under it, and the ball row
        // sits below that.
        screenWidth = Screen.width;
        screenHeight = Screen.height;
        aimHeight = screenWidth * 0.1171875f;
        var audioSources = GetComponents(typeof(AudioSource));
        // The second AudioSource on this object is the music. The `audio` property, used for the
        // basket sound, is separate from it, so the object needs at least two sources.
        music = (AudioSource)audioSources[1];

        RenderSettings.skybox = skyBoxes[Random.Range(0, skyBoxes.Length)];
        followBall = false;
        aimCount = 0;
        countingUp = true;
        radius = 5;
        ballCount = 5;
        score = 0;
        gameOverFrame = 0;
        // The saved "selected_ball" index must fall inside ballTextures.
        ballMaterial.mainTexture = ballTextures[PlayerPrefs.GetInt("selected_ball", 0)];
        cameraTarget = GameObject.FindGameObjectWithTag("target").transform;
        ball = GameObject.FindGameObjectWithTag("ball").transform;
        distanceLabelWidth = screenWidth * 0.3f;
        distanceLabelHeight = distanceLabelWidth * 0.2f;
        distanceLabelX = screenWidth * 0.5f - distanceLabelWidth * 0.5f;
        distanceLabelY = aimHeight;
        distanceLabelStyle.fontSize = (int)distanceLabelHeight;
        gameMode = PlayerPrefs.GetInt("game_mode", 0);
        ballWidth = aimHeight * 0.8f;
        ballY = distanceLabelY + distanceLabelHeight;
        ballCountWidth = screenWidth * 0.2f;
        ballCountHeight = ballWidth;
        ballCountX = ballWidth;
        ballCountStyle.fontSize = (int)(ballCountHeight * 0.8f);
        scoreLabelWidth = screenWidth * 0.2f;
        scoreLabelX = screenWidth - scoreLabelWidth;
        scoreLabelStyle.fontSize = ballCountStyle.fontSize;
        pauseStyle.fontSize = (int)(ballCountStyle.fontSize * 1.5f);
        pauseWidth = ballWidth * 2;
        pauseX = screenWidth - pauseWidth;
        pauseY = screenHeight - pauseWidth;
        buttonWidth = screenWidth * 0.6f;
        buttonHeight = buttonWidth * 0.25f;
        buttonX = screenWidth * 0.5f - buttonWidth * 0.5f;
        resumeY = screenHeight * 0.5f - buttonHeight;
        mainMenuY = screenHeight * 0.5f;
        gameOverWidth = screenWidth * 0.6f;
        gameOverX = screenWidth * 0.5f - gameOverWidth * 0.5f;
        gameOverY = screenHeight * 0.5f - gameOverWidth * 0.5f;
        adCounter = PlayerPrefs.GetInt("ad_counter", 0);
        adCounter++;
        PlayerPrefs.SetInt("ad_counter", adCounter);
        // Mode 0 keeps the ball where the scene placed it and only aims. Mode 1 first moves it
        // onto the 5 m circle.
        if (gameMode == 0)
        {
            AlignCamera();
        }
        else if (gameMode == 1)
        {
            SpawnExactMeters();
        }
    }

    public virtual void Update()
    {
        // Escape, which is the Android back button, closes the app straight away.
        if (Input.GetKey(KeyCode.Escape))
        {
            Application.Quit();
        }

        // Only the start of the first touch counts. readyToShoot is cleared at launch and set
        // again only by AlignCamera, so one tap fires one shot per spawn.
        if (Input.touchCount > 0 && readyToShoot && !pauseGame)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                var ray = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);
                var hit = new RaycastHit();
                if (Physics.Raycast(ray, out hit) && hit.collider.gameObject.tag == "ball")
                {
                    Vector3 targetPosition = cameraTarget.position;
                    // Shifts the aim point along z by the sweep error. aimCount 25 gives 0 and a
                    // clean shot, and aimCount 30 gives error 5, which moves the aim point +1. The
                    // respawn puts cameraTarget back on ballTarget, so the shift lasts for one
                    // shot only.
                    targetPosition.z += ReturnAimOffset(aimCount - 25);
                    cameraTarget.position = targetPosition;
                    ball.rigidbody.useGravity = true;
                    ball.rigidbody.velocity = BallisticVel(cameraTarget, shootAngle);
                    Vector3 spinAroundY = ball.rigidbody.angularVelocity;
                    // Integer Random.Range excludes the maximum, so each spin component is 5 to 9.
                    spinAroundY.y = Random.Range(5, 10);
                    ball.rigidbody.angularVelocity = spinAroundY;
                    Vector3 spinAroundX = ball.rigidbody.angularVelocity;
                    spinAroundX.x = Random.Range(5, 10);
                    ball.rigidbody.angularVelocity = spinAroundX;
                    // The camera glide goal is fixed at launch, 2 units left of and 2 up from the
                    // camera's position at that moment.
                    followTo = new Vector3(Camera.main.transform.position.x - 2, Camera.main.transform.position.y + 2, Camera.main.transform.position.z);
                    followBall = true;
                    readyToShoot = false;
                    if (gameMode == 0)
                    {
                        StartCoroutine(SpawnBallRandomPlace());
                    }
                    else if (gameMode == 1)
                    {
                        ballCount--;
                        StartCoroutine(SpawnPlusMeters());
                    }
                }
            }
        }

        // A basket counts when the ball comes within 0.3 units of ballTarget. enteredTarget blocks
        // any repeat until AlignCamera clears it at the next spawn.
        if (Vector3.Distance(ball.position, ballTarget.position) < 0.3f && !enteredTarget)
        {
            // Snaps the ball into the target and replaces its motion with a plain downward 2 units
            // per second, so it drops through.
            ball.transform.position = ballTarget.transform.position;
            ball.rigidbody.velocity = Vector3.zero;
            Vector3 dropVelocity = ball.rigidbody.velocity;
            dropVelocity.y = -2;
            ball.rigidbody.velocity = dropVelocity;
            enteredTarget = true;
            audio.clip = basketAudio;
            audio.Play();
            // Adds ten points per metre, truncated after rounding to two decimals. Starting from 0
            // at 7.456 m, "7.46" gives 74.6, so the score becomes 74.
            score = (int)(score + UnityScript.Lang.UnityBuiltins.parseFloat(distanceInMeters.ToString("F2")) * 10);
            StartCoroutine(ShowPlusOne());
            Instantiate(particles, particles.position, particles.rotation);
        }

        if (followBall)
        {
            Camera.main.transform.position = Vector3.SmoothDamp(Camera.main.transform.position, followTo, ref velocity, smoothTime);
            Camera.main.transform.LookAt(cameraTarget);
        }
    }

    public virtual void AlignCamera()
    {
        followBall = false;
        // The distance is measured on the floor plane only, so the hoop's height does not count
        // toward the metres shown.
        ballToBasketDistance = Vector2.Distance(new Vector2(ball.position.x, ball.position.z), new Vector2(cameraTarget.position.x, cameraTarget.position.z));
        // Turns units into metres; SpawnExactMeters uses the inverse ratio. 11.5833 units reads as
        // 12.425 m.
        distanceInMeters = ballToBasketDistance * 12.425f / 11.5833f;
        // Farther shots give a faster sweep. At 10 units each step takes 0.01 s, so one pass from
        // 0 to 50 takes 0.5 s.
        aimInterval = 0.1f / ballToBasketDistance;
        Camera.main.transform.position = ball.position;
        Camera.main.transform.LookAt(cameraTarget);
        // Backs the camera 1.5 along its view and raises it 0.5, so it looks past the ball at the
        // hoop.
        Camera.main.transform.position = Camera.main.transform.position - camera.transform.forward * 1.5f;
        Vector3 cameraPosition = Camera.main.transform.position;
        cameraPosition.y += 0.5f;
        Camera.main.transform.position = cameraPosition;
        enteredTarget = false;
        // The band is picked by horizontal metres, but the slope multiplies the full 3D distance
        // in units. In the 5–10 m band, 4 units gives 60 − 12 = 48°.
        if (!(distanceInMeters >= 5))
        {
            shootAngle = 60 - Vector3.Distance(cameraTarget.position, ball.position) * 3.5f;
        }
        else if (!(distanceInMeters < 5) && !(distanceInMeters >= 10))
        {
            shootAngle = 60 - Vector3.Distance(cameraTarget.position, ball.position) * 3;
        }
        else if (!(distanceInMeters < 10))
        {
            shootAngle = 60 - Vector3.Distance(cameraTarget.position, ball.position) * 2.2f;
        }

        Quaternion rotation = ball.transform.rotation;
        Vector3 eulerX = rotation.eulerAngles;
        eulerX.x = Random.Range(0, 360);
        rotation.eulerAngles = eulerX;
        ball.transform.rotation = rotation;
        rotation = ball.transform.rotation;
        Vector3 eulerY = rotation.eulerAngles;
        eulerY.y = Random.Range(0, 360);
        rotation.eulerAngles = eulerY;
        ball.transform.rotation = rotation;
        rotation = ball.transform.rotation;
        Vector3 eulerZ = rotation.eulerAngles;
        eulerZ.z = Random.Range(0, 360);
        rotation.eulerAngles = eulerZ;
        ball.transform.rotation = rotation;
        // Cancelling first keeps a single Count repeat running at the new interval. aimCount and
        // countingUp are not reset, so the sweep carries on from where it stopped.
        CancelInvoke("Count");
        InvokeRepeating("Count", 0, aimInterval);
        readyToShoot = true;
    }

    public virtual Vector3 BallisticVel(Transform target, float angle)
    {
        // Starts from this component's own position. The height difference h is split off, so the
        // launch is solved on the horizontal distance.
        Vector3 dir = target.position - transform.position;
        float h = dir.y;
        dir.y = 0;
        float dist = dir.magnitude;
        float a = angle * Mathf.Deg2Rad;
        // Tilts the flat direction up by the launch angle. Adding h/tan(a) to the range allows for
        // a target above or below the start point.
        dir.y = dist * Mathf.Tan(a);
        dist += h / Mathf.Tan(a);
        // Range formula R = v²·sin(2a)/g solved for v. At 45°, 10 units and no height difference,
        // the speed is √(10·9.81) ≈ 9.9.
        var speed = Mathf.Sqrt(dist * Physics.gravity.magnitude / Mathf.Sin(2 * a));
        return speed * dir.normalized;
    }

    public virtual void Count()
    {
        // Ping-pongs between 0 and 50, so index 50 is reached for one step before the count turns
        // back down.
        if (countingUp)
        {
            aimCount++;
            if (aimCount == 50)
            {
                countingUp = false;
            }
        }
        else
        {
            aimCount--;
            if (aimCount == 0)
            {
                countingUp = true;
            }
        }
    }

    public virtual void OnGUI()
    {
        if (readyToShoot)
        {
            GUI.DrawTexture(new Rect(0, 0, screenWidth, aimHeight), aimTextures[aimCount]);
            GUI.Label(new Rect(distanceLabelX, distanceLabelY, distanceLabelWidth, distanceLabelHeight), distanceInMeters.ToString("F2") + " m", distanceLabelStyle);
        }

        if (gameMode == 1)
        {
            GUI.DrawTexture(new Rect(0, ballY, ballWidth, ballWidth), ballTexture);
            if (showPlusOne)
            {
                // "+1" shows while ShowPlusOne runs. The count itself rises only when it finishes,
                // 2 s later.
                GUI.Label(new Rect(ballCountX, ballY, ballCountWidth, ballCountHeight), "x" + ballCount + "+1", ballCountStyle);
            }
            else
            {
                GUI.Label(new Rect(ballCountX, ballY, ballCountWidth, ballCountHeight), "x" + ballCount, ballCountStyle);
            }

            GUI.Label(new Rect(scoreLabelX, ballY, scoreLabelWidth, ballCountHeight), "Score: " + score, scoreLabelStyle);
        }

        // The pause button is hidden while paused or after game over. Time.timeScale 0 also halts
        // WaitForSeconds, so any pending respawn waits too.
        if (!pauseGame && !gameOver && GUI.Button(new Rect(pauseX, pauseY, pauseWidth, pauseWidth), "ıı", pauseStyle))
        {
            pauseGame = true;
            Time.timeScale = 0;
            music.Pause();
        }

        if (pauseGame)
        {
            if (GUI.Button(new Rect(buttonX, resumeY, buttonWidth, buttonHeight), string.Empty, resumeStyle))
            {
                pauseGame = false;
                Time.timeScale = 1;
                music.Play();
            }

            if (GUI.Button(new Rect(buttonX, mainMenuY, buttonWidth, buttonHeight), string.Empty, mainMenuStyle))
            {
                // timeScale is global and lasts through scene loads, so it is reset to 1 before
                // the menu runs.
                Application.LoadLevel("MenuScene");
                Time.timeScale = 1;
            }
        }

        if (gameOver)
        {
            GUI.DrawTexture(new Rect(gameOverX, gameOverY, gameOverWidth, gameOverWidth), gameOverTextures[gameOverFrame]);
        }
    }

    public virtual IEnumerator SpawnBallRandomPlace()
    {
        // Waits 4 scaled seconds so the shot can play out before the ball is taken back.
        yield return new WaitForSeconds(4);
        // Gravity off and motion cleared keep the ball resting at the new spot until the next
        // launch.
        ball.rigidbody.useGravity = false;
        ball.rigidbody.velocity = Vector3.zero;
        ball.rigidbody.angularVelocity = Vector3.zero;
        Vector3 positionX = ball.position;
        // Whole-number x from 72 to 84 and a float z from −14.5 to −2 keep the spot inside the
        // court rectangle. y is the ball's resting height.
        positionX.x = Random.Range(72, 85);
        ball.position = positionX;
        Vector3 positionZ = ball.position;
        positionZ.z = Random.Range(-14.5f, -2);
        ball.position = positionZ;
        Vector3 positionY = ball.position;
        positionY.y = 1.195424f;
        ball.position = positionY;
        cameraTarget.position = ballTarget.position;
        AlignCamera();
    }

    /// <summary>
    /// Picks random angles until the point at the current radius around the hoop falls inside the
    /// court rectangle. Past the court's corners no whole degree on that circle fits: after 3600
    /// draws with no spot, ten a degree, radius steps back 0.5 m, so the spot stays on the farthest
    /// circle that has one.
    /// </summary>
    public virtual void SpawnExactMeters()
    {
        float x = 0f;
        float z = 0f;
        float angle = 0f;
        int tries = 0;
        // Metres to units, the inverse of AlignCamera. Radius 5 gives about 4.661 units.
        radiusInUnits = radius / 12.425f * 11.5833f;
        while (true)
        {
            angle = Random.Range(0, 360) * Mathf.PI / 180;
            x = ballTarget.position.x + Mathf.Cos(angle) * radiusInUnits;
            z = ballTarget.position.z + Mathf.Sin(angle) * radiusInUnits;
            if (!(x < 72) && !(x > 85) && !(z > -2) && !(z < -14.7f))
            {
                break;
            }

            tries++;
            if (tries % 3600 == 0)
            {
                radius -= 0.5f;
                radiusInUnits = radius / 12.425f * 11.5833f;
            }
        }

        ball.rigidbody.useGravity = false;
        ball.rigidbody.velocity = Vector3.zero;
        ball.rigidbody.angularVelocity = Vector3.zero;
        Vector3 positionX = ball.position;
        positionX.x = x;
        ball.position = positionX;
        Vector3 positionZ = ball.position;
        positionZ.z = z;
        ball.position = positionZ;
        Vector3 positionY = ball.position;
        positionY.y = 1.195424f;
        ball.position = positionY;
        cameraTarget.position = ballTarget.position;
        AlignCamera();
    }

    public virtual IEnumerator SpawnPlusMeters()
    {
        // Advances the radius before the wait and takes it back if no basket was made, so only a
        // make moves the next spot half a metre farther out.
        radius += 0.5f;
        yield return new WaitForSeconds(4);
        if (!enteredTarget)
        {
            radius -= 0.5f;
        }

        // A basket made within 2 s of the shot has its ball added back by ShowPlusOne before this
        // check, so a make on the last ball keeps the round going.
        if (ballCount == 0)
        {
            if (score > PlayerPrefs.GetInt("high_score", 0))
            {
                PlayerPrefs.SetInt("high_score", score);
            }

            gameOver = true;
            if (adCounter % 3 == 0)
            {
                Instantiate(showAd, showAd.position, Quaternion.identity);
            }

            // Steps gameOverFrame every 0.1 s up to 19, so gameOverTextures needs 20 frames. The
            // animation ends at 1.9 s, before GoToMenu leaves at 3 s.
            InvokeRepeating("AnimateGameOver", 0, 0.1f);
            StartCoroutine(GoToMenu());
        }
        else
        {
            SpawnExactMeters();
        }
    }

    public virtual float ReturnAimOffset(int aimError)
    {
        // The error runs from −25 to 25. From 5 to 25 the offset is 0.5 + 0.1·|error|, so 5 gives
        // 1 and 25 gives 3. Errors of 4 and 3 give 0.8 and 0.6, and below 3 the offset is 0.
        int distance = Mathf.Abs(aimError);
        float offset;
        switch (distance)
        {
            case 25: offset = 3f; break;
            case 24: offset = 2.9f; break;
            case 23: offset = 2.8f; break;
            case 22: offset = 2.7f; break;
            case 21: offset = 2.6f; break;
            case 20: offset = 2.5f; break;
            case 19: offset = 2.4f; break;
            case 18: offset = 2.3f; break;
            case 17: offset = 2.2f; break;
            case 16: offset = 2.1f; break;
            case 15: offset = 2f; break;
            case 14: offset = 1.9f; break;
            case 13: offset = 1.8f; break;
            case 12: offset = 1.7f; break;
            case 11: offset = 1.6f; break;
            case 10: offset = 1.5f; break;
            case 9: offset = 1.4f; break;
            case 8: offset = 1.3f; break;
            case 7: offset = 1.2f; break;
            case 6: offset = 1.1f; break;
            case 5: offset = 1f; break;
            case 4: offset = 0.8f; break;
            case 3: offset = 0.6f; break;
            default: offset = 0f; break;
        }

        // Keeps the error's sign, so a sweep stopped below the middle shifts the aim toward −z.
        return aimError >= 0 ? offset : -offset;
    }

    public virtual IEnumerator ShowPlusOne()
    {
        showPlusOne = true;
        yield return new WaitForSeconds(2);
        showPlusOne = false;
        // Each basket refunds the ball it cost, so the count only falls on misses.
        ballCount++;
    }

    public virtual IEnumerator GoToMenu()
    {
        yield return new WaitForSeconds(3);
        Application.LoadLevel("MenuScene");
    }

    public virtual void AnimateGameOver()
    {
        if (gameOverFrame < 19)
        {
            gameOverFrame++;
        }
    }
}
