/*
 * Drives a touch-controlled map camera: one finger pans over the ground or taps a building, and
 * two fingers pinch to move the camera toward or away from the pinch point. A shared
 * speech-balloon panel shows views loaded from Resources. TranslateCoordinate2 turns screen
 * touches into ground-plane offsets, and Update compares successive offsets to move the camera,
 * tweening it back with DOTween when it leaves set bounds. While isBalloon is set, all touch
 * handling stops; OpenBalloon2 sets it, OnCloseButtonClick clears it, and each slides the side
 * canvases opposite ways. Information components register visible buildings through Popup and
 * Popdown, and a timer started in Start shows floating popups for up to three of them while
 * isPopup is true.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Handle : MonoBehaviour {
	/// <summary>
	/// Multiplies the sideways half-width of the four corner points computed in Start; Start
	/// assigns the same value again before using it.
	/// </summary>
	float correction = 0.8148148f;
	/* デバイスの画面上下左右の座標 */
	Vector2 underRightPosition;
	Vector2 underLeftPosition;
	Vector2 upperRightPosition;
	Vector2 upperLeftPosition;
	/* 表示内に収まる座標 */
	Vector2 firstPosition;
	/// <summary>
	/// Ground point of the single finger in the previous frame; each drag step moves the camera by
	/// the difference from it.
	/// </summary>
	Vector2 stackPosition;
	/// <summary>
	/// Previous-frame ground points of the first and second finger during a pinch.
	/// </summary>
	Vector2 stackPosition0;
	Vector2 stackPosition1;
	/* 移動先のカメラの座標 */
	Vector3 cameraPosition;
	/* 三次元空間の建物 */
	GameObject building;
	/* 各ビューのフォーカスになった吹き出し */
	public RectTransform balloon;
	/* フォーカスフラグ */
	bool isBalloon = false; //吹き出し
	/// <summary>
	/// Set when a touch begins on a building of the selected floor; checked on release to decide
	/// whether to fly to it.
	/// </summary>
	bool isBuilding = false; //建物
	/// <summary>
	/// Gates the ten-second popup timer in ManagePopup.
	/// </summary>
	bool isPopup = false; //情報吹き出し
	/* 吹き出し内のビューの親 */
	public GameObject view;
	public GameObject pin;

    public GameObject locationButton;
    public GameObject floorButton;
    public GameObject rankingButton;
    public GameObject settingButton;
    public GameObject searchButton;

	public Sprite defaultBallon;
	public Sprite secondBalloon;

	public Canvas navigation;
	public Canvas ranking;
	public Canvas floor;
	public Canvas location;

	/* フローティング情報の制御のためのデータ列 */
	Dictionary<int, GameObject> buildings = new Dictionary<int, GameObject>();
	int count;

	/// <summary>
	/// Uses the same ground projection as TranslateCoordinate2 to find the view corners, hides the
	/// balloon, starts the popup timer and sizes the four canvases to the screen.
	/// </summary>
	void Start () {
		Camera camera = this.GetComponent<Camera>();
		/* カメラの垂直視野角 */
		float verticalFieldOfView = camera.fieldOfView * Mathf.Deg2Rad;
		/* カメラの水平視野角 */
		float horizontalFieldOfView = 2 * Mathf.Atan(Mathf.Tan(verticalFieldOfView / 2) * Screen.width / Screen.height);
		/* カメラの仰角 */
		float cameraAngle = camera.transform.eulerAngles.x * Mathf.Deg2Rad;
		/* カメラの高さ */
		float cameraHeight = camera.transform.position.y;
		correction = 0.8148148f;
		/* 画面下右端の角度 */
		float underRightAngle = Mathf.PI / 2 - cameraAngle - verticalFieldOfView / 2;
		float underRightHeight = cameraHeight * Mathf.Tan(underRightAngle);
		// Half-width at that edge is the slant distance, height/cos(angle), times tan of half the
		// horizontal field of view, then scaled by correction.
		underRightPosition = new Vector2(cameraHeight / Mathf.Cos(underRightAngle) * Mathf.Tan(horizontalFieldOfView / 2) * correction, underRightHeight);
		underLeftPosition = new Vector2(-cameraHeight / Mathf.Cos(underRightAngle) * Mathf.Tan(horizontalFieldOfView / 2) * correction, underRightHeight);
		/* 画面上右端の角度 */
		float upperRightAngle = Mathf.PI / 2 - cameraAngle + verticalFieldOfView / 2;
		float upperRightHeight = cameraHeight * Mathf.Tan(upperRightAngle);
		upperRightPosition = new Vector2(cameraHeight / Mathf.Cos(upperRightAngle) * Mathf.Tan(horizontalFieldOfView / 2) * correction, upperRightHeight);
		upperLeftPosition = new Vector2(-cameraHeight / Mathf.Cos(upperRightAngle) * Mathf.Tan(horizontalFieldOfView / 2) * correction, upperRightHeight);
		Debug.Log(underRightPosition + "," + underLeftPosition + "," + upperRightPosition + "," + upperLeftPosition);
		Debug.Log("Screen size:" + Screen.width + "," + Screen.height);

		/* 吹き出し */
		balloon.DOScale(new Vector3(0.0f, 0.3f, 1), 0.0f);
		isPopup = true;

		/* 吹き出し情報 */
		StartCoroutine(ManagePopup());

		// Each canvas is scaled by screen width over 750, so a 1500-pixel-wide screen gets a
		// factor of 2.
		navigation.GetComponent<CanvasScaler>().scaleFactor = Screen.width / 750f;
		ranking.GetComponent<CanvasScaler>().scaleFactor = Screen.width / 750f;
		floor.GetComponent<CanvasScaler>().scaleFactor = Screen.width / 750f;
		location.GetComponent<CanvasScaler>().scaleFactor = Screen.width / 750f;

		// After a fixed local time, opens the "enquete" view at start while the stored "enquete"
		// string is "no" or absent.
		if ((System.DateTime.Now > new System.DateTime(2016, 10, 9, 19, 0, 0)) && PlayerPrefs.GetString("enquete", "no") == "no") {
			OpenBalloon2 ();
			MoveToEachBalloonView("enquete");
		}

	}

	/// <summary>
	/// Maps a screen pixel to a ground-plane offset from the point under the camera; Update only
	/// uses differences between such offsets.
	/// </summary>
	Vector2 TranslateCoordinate2(Vector2 position){
		Camera camera = this.GetComponent<Camera>();
		/* カメラの垂直視野角 */
		float verticalFieldOfView = camera.fieldOfView * Mathf.Deg2Rad;
		/* カメラの水平視野角 */
		float horizontalFieldOfView = 2 * Mathf.Atan(Mathf.Tan(verticalFieldOfView / 2) * Screen.width / Screen.height);
		/* カメラの仰角 */
		float cameraAngle = camera.transform.eulerAngles.x * Mathf.Deg2Rad;
		/* カメラの高さ */
		float cameraHeight = camera.transform.position.y;
		/* 画面下右端の角度 */
		float underRightAngle = Mathf.PI / 2 - cameraAngle - verticalFieldOfView / 2;
		// Interpolates linearly in angle: pixel y = 0 gives the bottom-edge angle, and y =
		// Screen.height gives that angle plus the full vertical field of view.
		float angle = underRightAngle+verticalFieldOfView * position.y/Screen.height;
		// Forward distance is height·tan(angle); sideways runs from minus to plus the half-width,
		// so a touch at the horizontal centre gives x = 0. No correction factor is applied here.
		Vector2 newPosition = new Vector2(2*cameraHeight / Mathf.Cos(angle) * Mathf.Tan(horizontalFieldOfView / 2) * ((position.x/Screen.width)-0.5f), cameraHeight * Mathf.Tan(angle));
		return newPosition;
	}

	/* フレーム毎に呼び出される */
	void Update () {
		if (isBalloon) {
			return;
		}
		if (Input.touchCount == 1) {
			Touch touch = Input.touches[0];
			if (touch.phase == TouchPhase.Began) {
				// Both points start equal, so a touch released without moving has a zero tap
				// distance.
				stackPosition = TranslateCoordinate2(touch.position);
				firstPosition = stackPosition;
				Ray ray = Camera.main.ScreenPointToRay(touch.position);
				RaycastHit hit = new RaycastHit();
				// Touches over UI elements skip the building raycast and leave the pin alone.
				if (!EventSystem.current.IsPointerOverGameObject (touch.fingerId)) {
					if (Physics.Raycast (ray, out hit) == true) {
						if(!isBuilding){
							building = hit.collider.gameObject;
							// A hit counts only with no floor selected or when its local y equals
							// floor·1.5, so floor 2 accepts buildings at y = 3.
							if (FloorButton.floor == null || building.transform.localPosition.y == (float)FloorButton.floor * 1.5f) {
								// Yoyo with two loops dips the building 0.2 down and back, 0.4 s
								// in all.
								building.transform.DOLocalMoveY (-0.2f, 0.2f).SetRelative ().SetEase (Ease.OutCirc).SetLoops (2, LoopType.Yoyo);
								isBuilding = true;
								/* 建物をタップした際のイベント */
								ShowBuildingInformation ();
							} else {
								isBuilding = false;
							}
						}
					}
					// Runs on every touch that begins outside UI, whether or not a building was
					// hit.
					pin.GetComponent<Location>().disableLocation();
				}
			} else if (touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled) {
				// For a moving or stationary finger, subtracts the ground delta so the map follows
				// the finger.
				cameraPosition = transform.position;
				Vector2 hold = TranslateCoordinate2(touch.position);
				cameraPosition -= new Vector3(hold.x-stackPosition.x, 0, hold.y-stackPosition.y);
				// Moves that would leave the drag limits are dropped, but stackPosition still
				// advances and cameraPosition keeps the rejected value, which the release branch
				// checks.
				if(cameraPosition.x > -250 && cameraPosition.x < 250 && cameraPosition.z > -400 && cameraPosition.z < 150){
					transform.position = cameraPosition;
				}
				stackPosition = hold;
			} else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {
				Vector2 diff = firstPosition - stackPosition;
				// A travel of 10 ground units or less counts as a tap; only a tap that began on a
				// building opens the balloon.
				if(diff.magnitude <= 10){
					if(isBuilding){
						// Flies to 100 above and 50 behind the building; the balloon grows only
						// after the 0.5 s move, because the tweens are appended to one sequence.
						cameraPosition = new Vector3 (building.transform.position.x, building.transform.position.y + 100, building.transform.position.z - 50);
						var seq = DOTween.Sequence ();
						seq.Append (transform.DOLocalMove (cameraPosition, 0.5f).SetEase (Ease.OutCirc));
						seq.Append(balloon.DOScale (new Vector3 (0.7f, 0.7f, 1), 0.2f).SetEase (Ease.OutElastic));
						foreach(Transform t in ranking.transform){
							t.transform.DOLocalMoveX(200, 1.0f).SetEase (Ease.OutExpo).SetRelative ();
						}
						foreach(Transform t in floor.transform){
							t.transform.DOLocalMoveX(-200, 1.0f).SetEase (Ease.OutExpo).SetRelative ();
						}
						foreach(Transform t in location.transform){
							t.transform.DOLocalMoveX(200, 1.0f).SetEase (Ease.OutExpo).SetRelative ();
						}
						isPopup = false;
						/* ポップアップを消去 */
						GameObject[] popups = GameObject.FindGameObjectsWithTag ("popup");
						foreach (GameObject popup in popups) {
							popup.transform.DOScale (new Vector3 (0.0f, 0.3f, 1), 0.5f);
						}
						isBalloon = true;
					}
				}else{
					// The release bounds (±200 in x, −350 to 100 in z) are tighter than the drag
					// limits, so a drag into the gap springs back in 0.2 s. Each target clamps the
					// other axis, so when x and z are both out, the two tweens share one corner.
					if (cameraPosition.x < -200) {
						transform.DOLocalMove (new Vector3 (-200, cameraPosition.y, Mathf.Clamp (cameraPosition.z, -350, 100)), 0.2f).SetEase (Ease.OutCirc);
					}
					if (cameraPosition.x > 200) {
						transform.DOLocalMove (new Vector3 (200, cameraPosition.y, Mathf.Clamp (cameraPosition.z, -350, 100)), 0.2f).SetEase (Ease.OutCirc);
					}
					if ( cameraPosition.z < -350) {
						transform.DOLocalMove (new Vector3 (Mathf.Clamp (cameraPosition.x, -200, 200), cameraPosition.y, -350), 0.2f).SetEase (Ease.OutCirc);
					}
					if ( cameraPosition.z>100) {
						transform.DOLocalMove (new Vector3 (Mathf.Clamp (cameraPosition.x, -200, 200), cameraPosition.y, 100), 0.2f).SetEase (Ease.OutCirc);
					}
					// A drag release also clears the balloon's view contents.
					foreach (Transform childTransform in view.transform) {
						Destroy (childTransform.gameObject);
                    }
				}
				isBuilding = false;
			}
		}


		if (Input.touchCount == 2) {
			Touch touch0 = Input.touches[0];
			Touch touch1 = Input.touches[1];
			/* タッチ0, タッチ1のタッチ開始時スタックポジション保存 */
			if (touch0.phase==TouchPhase.Began || touch1.phase==TouchPhase.Began) {
				stackPosition0 = TranslateCoordinate2(touch0.position);
				stackPosition1 = TranslateCoordinate2(touch1.position);
			}
			/* 手を離しているかどうか */
			if(touch0.phase != TouchPhase.Ended && touch0.phase != TouchPhase.Canceled){
				cameraPosition = transform.position;
				Vector2 stackCameraPosition0 = TranslateCoordinate2(touch0.position);
				Vector2 stackCameraPosition1 = TranslateCoordinate2(touch1.position);
				// Separation of the fingers in the previous frame and now, and how far each finger
				// moved.
				Vector2 stackPositionDiff = stackPosition0 - stackPosition1;
				Vector2 stackCameraPositionDiff = stackCameraPosition0 - stackCameraPosition1;
				Vector2 distance0 = stackCameraPosition0 - stackPosition0;
				Vector2	distance1 = stackCameraPosition1 - stackPosition1;
				/* 投影 */
				float projection0, projection1;
				// The sign of each projection is positive when that finger is now farther from the
				// other finger's old point than the old separation, meaning it moved outward.
				if((stackCameraPosition0-stackPosition1).magnitude > stackPositionDiff.magnitude){
					projection0 = distance0.magnitude;
				}else{
					projection0 = -distance0.magnitude;
				}
				if((stackCameraPosition1-stackPosition0).magnitude>stackPositionDiff.magnitude){
					projection1 = distance1.magnitude;
				}else{
					projection1 = -distance1.magnitude;
				}
				/* 一応ゼロ除算対策 */
				if(projection0!=0 || projection1!=0){
					/* カメラの水平境界が斜めのため太くなるためおおよその補正 */
					/* 0が視点がtouch0, 1が視点がtouch1寄りのfloatになる */
					float viewPoint = projection1/(projection0+projection1);
					Debug.Log(viewPoint);
					// The anchor runs from stackPosition1 at viewPoint 0 to stackPosition0 at 1;
					// the y component is the camera height, so the camera moves along a line
					// toward the anchor.
					Vector3 move = new Vector3 (stackPosition1.x + stackPositionDiff.x*viewPoint, cameraPosition.y, -stackPosition1.y-stackPositionDiff.y*viewPoint);
					/* カメラの高さに応じて平行移動 */
					cameraPosition += move * (stackPositionDiff.magnitude/stackCameraPositionDiff.magnitude-1f);
					/* カメラの高さがある境界を超えていなければ平行移動 */
					if(cameraPosition.y > 5 && cameraPosition.y < 400){
						transform.position = cameraPosition;
					}
				}
				/* スタックポジション更新 */
				stackPosition0 = TranslateCoordinate2(touch0.position);
				stackPosition1 = TranslateCoordinate2(touch1.position);
			}
			/* 手を離しているかどうか */
			if(touch0.phase == TouchPhase.Ended ||  touch0.phase == TouchPhase.Canceled || touch1.phase == TouchPhase.Ended || touch1.phase == TouchPhase.Canceled){
				if(cameraPosition.x < -200 || cameraPosition.x > 200 || cameraPosition.z < -350 || cameraPosition.z>100){
					transform.DOLocalMove (new Vector3(0, 350, -200), 1f).SetEase (Ease.OutCirc);
				}else if(cameraPosition.y<15){
					transform.DOLocalMove (new Vector3(cameraPosition.x, 15, cameraPosition.z), 0.2f).SetEase (Ease.OutCirc);
				}else if(cameraPosition.y > 350){
					transform.DOLocalMove (new Vector3(cameraPosition.x, 350, cameraPosition.z), 0.2f).SetEase (Ease.OutCirc);
				}
			}
			// The remaining finger becomes the pan reference, so one-finger dragging carries on
			// without a jump.
			if(touch0.phase == TouchPhase.Ended ||  touch0.phase == TouchPhase.Canceled){
				stackPosition = TranslateCoordinate2(touch1.position);
			}
			if(touch1.phase == TouchPhase.Ended ||  touch1.phase == TouchPhase.Canceled){
				stackPosition = TranslateCoordinate2(touch0.position);
			}
		}
	}

    /// <summary>
    /// Every side-button move is relative, so OpenBalloon2 and OnCloseButtonClick must alternate
    /// for the buttons to return to their places.
    /// </summary>
    public void OpenBalloon2() {
		balloon.GetComponent<Image> ().sprite = secondBalloon;
		balloon.DOScale (new Vector3 (0.7f, 0.7f, 1), 0.2f).SetEase (Ease.OutElastic);
		foreach(Transform t in ranking.transform){
			t.transform.DOLocalMoveX(200, 1.0f).SetEase (Ease.OutExpo).SetRelative ();
		}
		foreach(Transform t in floor.transform){
			t.transform.DOLocalMoveX(-200, 1.0f).SetEase (Ease.OutExpo).SetRelative ();
		}
		foreach(Transform t in location.transform){
			t.transform.DOLocalMoveX(200, 1.0f).SetEase (Ease.OutExpo).SetRelative ();
		}
		isPopup = false;
		/* ポップアップを消去 */
		GameObject[] popups = GameObject.FindGameObjectsWithTag ("popup");
		foreach (GameObject popup in popups) {
			popup.transform.DOScale (new Vector3 (0.0f, 0.3f, 1), 0.5f);
		}
		isBalloon = true;

    }
	public void OpenBalloonSettings(){
		OpenBalloon2 ();
		MoveToEachBalloonView ("settings");
	}
	public void OpenBalloonRanking(){
		OpenBalloon2 ();
		MoveToEachBalloonView ("rankingtitle");
	}
	/* 吹き出しのバツボタンが押された際に行われる処理 */
	public void OnCloseButtonClick() {
		// Resets the Settings and Search components before the balloon collapses.
		settingButton.GetComponent<Settings>().disableSettings();
		searchButton.GetComponent<Search>().disableSearch();
        balloon.DOScale(new Vector3(0.0f, 0.3f, 1), 0.2f);
		isBalloon = false;
		isPopup = true;
		foreach(Transform t in ranking.transform){
			t.transform.DOLocalMoveX(-200, 1.0f).SetEase (Ease.OutExpo).SetRelative ();
		}
		foreach(Transform t in floor.transform){
			t.transform.DOLocalMoveX(200, 1.0f).SetEase (Ease.OutExpo).SetRelative ();
		}
		foreach(Transform t in location.transform){
			t.transform.DOLocalMoveX(-200, 1.0f).SetEase (Ease.OutExpo).SetRelative ();
		}
		// Restores the sprite that OpenBalloon2 swapped out, then empties the view.
		balloon.GetComponent<Image> ().sprite = defaultBallon;
		foreach (Transform childTransform in view.transform) {
			Destroy (childTransform.gameObject);
		}
	}

	/* 使い方ボタンの要素から使い方画面に遷移 */
	public void OnHowToUseButtonClick() {
		MoveToEachBalloonView("howtouse");
    }

	/* 学内生向け情報ボタンの要素から学内生向け情報画面に遷移 */
	public void OnGakuinseiModeButtonClick() {
		MoveToEachBalloonView("gakuinseimode");
    }

	/* お問い合わせボタンの要素からお問い合わせ画面に遷移 */
	public void OnContactUsButtonClick() {
		MoveToEachBalloonView("contactus");
    }

	/* 評価ボタンの要素から評価画面に遷移 */
	public void OnReviewButtonClick(string text, int mapNumber, int infoNumber) {
		// The Review component on the new view receives the title and the two numbers.
		GameObject newView = MoveToEachBalloonView("review");
		newView.GetComponent<Review> ().SetTitle (text);
		newView.GetComponent<Review> ().mapNumber = mapNumber;
		newView.GetComponent<Review> ().infoNumber = infoNumber;
	}

	/* あとで通知ボタンの要素からあとで通知画面に遷移 */
	public void OnNotificateLaterButtonClick(string text) {
		GameObject newView = MoveToEachBalloonView("notificatelater");
		newView.GetComponent<NotificateLater> ().SetTitle (text);
	}

    /* 送信ボタンでウェブサイトを開く */
    public void OnSendButtonClick(int number) {
        // Appends the number as a path segment to a fixed form address and opens it in the
        // platform's URL handler.
        Application.OpenURL("http://campusmap.example/app/gakuin/form/map/information/"+number+"/");
    }

    /* 吹き出し内の画面遷移 */
    GameObject MoveToEachBalloonView(string prefab) {
		foreach (Transform childTransform in view.transform) {
			Destroy (childTransform.gameObject);
		}
		GameObject newView = Instantiate(Resources.Load(prefab), Vector3.zero, Quaternion.identity) as GameObject;
		newView.transform.SetParent(view.transform, false);
		return newView;
    }
    
    /* 建物は正常にタップされたときのイベント */
    public void ShowBuildingInformation() {
        foreach (Transform childTransform in view.transform)
        {
            Destroy(childTransform.gameObject);
        }
        // The coroutine runs on this component, and it fills the balloon through the building's
        // Information once the request returns.
        StartCoroutine(building.GetComponent<Information>().BalloonInformation());
    }
	/* 建物が画面内に入った時に処理される */
	public int Popup(GameObject building) {
		// Ids start at 1 and only grow, so a building that becomes visible again is stored under a
		// new key.
		count++;
		buildings.Add (count, building);
		return count;
	}
	/* 建物が画面外に出た時に処理される */
	public void Popdown(int id) {
		buildings.Remove (id);
    }

    /// <summary>
    /// Ticks every ten seconds for the life of the component; while isPopup is false, ticks are
    /// skipped, not paused.
    /// </summary>
    IEnumerator ManagePopup() {
        while (true) {
            yield return new WaitForSeconds(10f);
            if (isPopup) {
                onTimer();
            }
        }
    }

    void onTimer(){
        // Sorting by a random key shuffles the visible buildings.
        Dictionary<int, GameObject> random = buildings
            .OrderBy(_ => Random.value)
            .Take(buildings.Count)
            .ToDictionary(x => x.Key, x => x.Value);
        // Starts popups for the first three shuffled buildings, or for all of them when two or
        // fewer are visible: 5 visible gives 3 popups, and 0 gives none.
        if(buildings.Count > 2){
            for(int i = 0; i < 3; i++){
                StartCoroutine(random.ElementAt(i).Value.GetComponent<Information>().PopupInformation());
            }
        }else{
            for(int i = 0; i < buildings.Count; i ++) {
                StartCoroutine(random.ElementAt(i).Value.GetComponent<Information>().PopupInformation());
            }
        }
    }
}
