/*
 * Keeps a car's catalogue of paints, spoilers, roofs, rims, engines, brakes, handling and
 * suspensions, saves the chosen id of each in PlayerPrefs under carId plus a category name, and
 * applies the chosen part to the CarMovement component. Awake seeds any missing key with the first
 * list entry, then Start calls SelectDefaultProperty, which reads each saved id through a Get
 * method and applies it through the matching Select method. The Use methods apply a part and save
 * it, and buyCarProperty hands an id to the owning part's Buy, which records ownership and charges
 * PlayerPrefsManager.money.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(CarMovement))]
public class CarProperties : MonoBehaviour {
    public delegate void ProcessHandler(bool result);

    public MeshRenderer bodyMesh;
    /// <summary>
    /// Prefix of every PlayerPrefs key for this car's saved selections; two cars with the same
    /// carId share those choices.
    /// </summary>
    public string carId = string.Empty;

    // panel showroom and customization
    public List<Paint> paintList = new List<Paint>();
    public List<Spoiler> spoilerList = new List<Spoiler>();
    public List<Roof> roofList = new List<Roof>();
    public List<Rim> rimList = new List<Rim>();
    public List<Engine> engineList = new List<Engine>();
    public List<Brake> brakeList = new List<Brake>();
    public List<Handling> handlingList = new List<Handling>();
    public List<Suspension> suspensionList = new List<Suspension>();

    CarMovement carMovement;

    public Paint activePaint;
    public Spoiler activeSpoiler;
    public Roof activeRoof;
    public Rim activeRim;
    public Engine activeEngine;
    public Handling activeHandling;
    public Brake activeBrake;
    public Suspension activeSuspension;

    /// <summary>
    /// An empty carId is replaced by the absolute value of this object's hash code, written as a
    /// decimal string.
    /// </summary>
    public CarProperties() {
        if (carId.Equals(string.Empty)) {
            carId = Mathf.Abs(GetHashCode()).ToString();
        }
    }

    /// <summary>
    /// Road grip of the selected handling part, or 0 with a warning before SelectHandling has run.
    /// </summary>
    public float handling {
        get {
            if (activeHandling == null) {
                Debug.LogWarning("Add Default Brake And Handling Property");
                return 0f;
            }
            return activeHandling.roadGrip;
        }
    }
    /// <summary>
    /// Grip of the last handlingList entry; an empty list makes the index throw
    /// ArgumentOutOfRangeException.
    /// </summary>
    public float handlingLast {
        get {
            Handling last = handlingList[handlingList.Count - 1];
            if (last == null) {
                Debug.LogWarning("Add Default Brake And Handling Property");
                return 0f;
            }
            return last.roadGrip;
        }
    }

    /// <summary>
    /// Brake force of the selected brake, or 0 with a warning while none is selected.
    /// </summary>
    public float brakeForce {
        get {
            if (activeBrake == null) {
                Debug.LogWarning("Add Default Brake Property");
                return 0f;
            }
            return activeBrake.brakeForce;
        }
    }
    /// <summary>
    /// Brake force of the last brakeList entry; the list must not be empty.
    /// </summary>
    public float brakeForceLast {
        get {
            Brake last = brakeList[brakeList.Count - 1];
            if (last == null) {
                Debug.LogWarning("Add Default Brake Property");
                return 0f;
            }
            return last.brakeForce;
        }
    }

    /// <summary>
    /// Torque raised by the handling grip as a fraction: torque 300 with grip 0.5 gives 300 + 150 =
    /// 450.
    /// </summary>
    public float acceleration {
        get {
            if (activeEngine == null) {
                Debug.LogWarning("Add Default Engine Property");
                return 0f;
            }
            return activeEngine.torque + activeEngine.torque * handling;
        }
    }
    /// <summary>
    /// Same formula applied to the last engine and handlingLast, so it reflects the final list
    /// entries rather than the current selection.
    /// </summary>
    public float accelerationLast {
        get {
            Engine last = engineList[engineList.Count - 1];
            if (last == null) {
                Debug.LogWarning("Add Default Engine Property");
                return 0f;
            }
            return last.torque + last.torque * handlingLast;
        }
    }

    /// <summary>
    /// Sums torque / ratio / LastGearRatio over every gearbox ratio: torque 300, ratios {3, 1.5}
    /// and final ratio 4 give 25 + 50 = 75. A zero ratio makes the float sum infinite; an empty
    /// ratio list gives 0.
    /// </summary>
    public float maxSpeed {
        get { 
            if (activeEngine == null) {
                Debug.LogWarning("Add Default Engine Property");
                return 0f;
            }
            float maxSpeed = 0f;

            foreach(float gear in activeEngine.gear.GearboxGearRatio) {
                    maxSpeed += activeEngine.torque / gear / activeEngine.gear.LastGearRatio;
            }
            
            return maxSpeed;
        }
    }
    /// <summary>
    /// Same sum, computed for the last engineList entry.
    /// </summary>
    public float maxSpeedLast {
        get {
            if (engineList[engineList.Count - 1] == null) {
                Debug.LogWarning("Add Default Engine Property");
                return 0f;
            }
            float maxSpeed = 0f;

            foreach (float gear in engineList[engineList.Count - 1].gear.GearboxGearRatio) {
                maxSpeed += engineList[engineList.Count - 1].torque / gear / engineList[engineList.Count - 1].gear.LastGearRatio;
            }

            return maxSpeed; 
        }
    }

    public CarMovement CarMovement => carMovement;

    /// <summary>
    /// Runs before Start and caches CarMovement for every Select method. It also stores the first
    /// entry's id for each category that has no saved key yet, so every list needs at least one
    /// entry or indexing throws.
    /// </summary>
    public void Awake() {
        carMovement = GetComponent<CarMovement>();
        
        if (!PlayerPrefs.HasKey(carId + "paint")) {
            PlayerPrefs.SetString(carId + "paint", paintList[0].id);
        }
        if (!PlayerPrefs.HasKey(carId + "spoiler")) {
            PlayerPrefs.SetString(carId + "spoiler", spoilerList[0].id);
        }
        if (!PlayerPrefs.HasKey(carId + "roof")) {
            PlayerPrefs.SetString(carId + "roof", roofList[0].id);
        }
        if (!PlayerPrefs.HasKey(carId + "rim")) {
            PlayerPrefs.SetString(carId + "rim", rimList[0].id);
        }
        if (!PlayerPrefs.HasKey(carId + "engine")) {
            PlayerPrefs.SetString(carId + "engine", engineList[0].id);
        }
        if (!PlayerPrefs.HasKey(carId + "brake")) {
            PlayerPrefs.SetString(carId + "brake", brakeList[0].id);
        }
        if (!PlayerPrefs.HasKey(carId + "handling")) {
            PlayerPrefs.SetString(carId + "handling", handlingList[0].id);
        }
        if (!PlayerPrefs.HasKey(carId + "suspension")) {
            PlayerPrefs.SetString(carId + "suspension", suspensionList[0].id);
        }
    }
    private void Start() {
        SelectDefaultProperty();
    }
    /// <summary>
    /// Restores the saved look and tuning: each parameterless Get reads the stored id, falling back
    /// to the list's first entry, and the matching Select applies it. Awake must already have
    /// cached carMovement.
    /// </summary>
    public void SelectDefaultProperty() {
        SelectPaint(GetPaint());
        SelectSpoiler(GetSpoiler());
        SelectRoof(GetRoof());
        SelectRim(GetRim());
        SelectEngine(GetEngine());
        SelectHandling(GetHandling());
        SelectBrake(GetBrake());
        SelectSuspension(GetSuspension());
    }

    /// <summary>
    /// Reading Renderer.material gives this renderer its own material instance, so the colour
    /// change stays on this car.
    /// </summary>
    public void SelectPaint(Paint paint) {
        bodyMesh.material.color = paint.color;
        activePaint = paint;
    }

    /// <summary>
    /// Paint declares no Equals override, so this reference comparison skips reapplying the same
    /// paint object, and the choice is saved either way. activePaint must already be set, which
    /// Start ensures.
    /// </summary>
    public void UsePaint(Paint paint) {
        if(!activePaint.Equals(paint)) { SelectPaint(paint); }
        PlayerPrefs.SetString(carId + "paint", paint.id);
    }

    /// <summary>
    /// Hides every listed spoiler object and then shows the chosen one, so at most one listed
    /// spoiler stays visible.
    /// </summary>
    public void SelectSpoiler(Spoiler spoiler) {
        foreach (Spoiler s in spoilerList)
            s.spoiler.SetActive(false);

        spoiler.spoiler.SetActive(true);
        activeSpoiler = spoiler;
    }
    /// <summary>
    /// Same apply-if-changed-then-save pattern as UsePaint.
    /// </summary>
    public void UseSpoiler(Spoiler spoiler) {
        if (!activeSpoiler.Equals(spoiler)) { SelectSpoiler(spoiler); }
        PlayerPrefs.SetString(carId + "spoiler", spoiler.id);
    }

    /// <summary>
    /// Hides every listed roof object, then shows the chosen one.
    /// </summary>
    public void SelectRoof(Roof roof) {
        foreach (Roof r in roofList)
            r.roof.SetActive(false);

        roof.roof.SetActive(true);
        activeRoof = roof;
    }
    public void UseRoof(Roof roof) {
        if (!activeRoof.Equals(roof)) { SelectRoof(roof); }
        PlayerPrefs.SetString(carId + "roof", roof.id);
    }

    /// <summary>
    /// Hides all listed rim objects, then replaces the models under the front-right, rear-left and
    /// rear-right wheel transforms with copies of the chosen rim.
    /// </summary>
    public void SelectRim(Rim rim) {
        foreach (Rim r in rimList)
            r.rim.SetActive(false);

        // Destroy takes effect at the end of the frame, so the children keep their indices while
        // this loop walks them.
        int childCount = carMovement.wheels.frontWheels.FrontRight.wheelTransform.childCount;
        for (int i = 0; i < childCount; i++) {
            Destroy(carMovement.wheels.frontWheels.FrontRight.wheelTransform.GetChild(i).gameObject);
        }
        childCount = carMovement.wheels.rearWheels.RearLeft.wheelTransform.childCount;
        for (int i = 0; i < childCount; i++) {
            Destroy(carMovement.wheels.rearWheels.RearLeft.wheelTransform.GetChild(i).gameObject);
        }
        childCount = carMovement.wheels.rearWheels.RearRight.wheelTransform.childCount;
        for (int i = 0; i < childCount; i++) {
            Destroy(carMovement.wheels.rearWheels.RearRight.wheelTransform.GetChild(i).gameObject);
        }

        // Instantiate copies the source's active state, so the rim is activated first to make the
        // clones visible.
        rim.rim.SetActive(true);
        GameObject frontRight = Instantiate(rim.rim, carMovement.wheels.frontWheels.FrontRight.wheelTransform);
        frontRight.transform.localPosition = Vector3.zero;
        // Right-side copies are turned 180° about local Y, while the rear-left copy keeps zero
        // rotation.
        frontRight.transform.localEulerAngles = Vector3.up * 180;
        GameObject rearLeft = Instantiate(rim.rim, carMovement.wheels.rearWheels.RearLeft.wheelTransform);
        rearLeft.transform.localPosition = Vector3.zero;
        rearLeft.transform.localEulerAngles = Vector3.zero;
        GameObject rearRight = Instantiate(rim.rim, carMovement.wheels.rearWheels.RearRight.wheelTransform);
        rearRight.transform.localPosition = Vector3.zero;
        rearRight.transform.localEulerAngles = Vector3.up * 180;
        // The wheels take their radius from the rim, so swapping rims also changes wheel size.
        carMovement.wheels.setRadius(rim.radius);
        activeRim = rim;
    }
    public void UseRim(Rim rim) {
        if (!activeRim.Equals(rim)) { SelectRim(rim); }
        PlayerPrefs.SetString(carId + "rim", rim.id);
    }

    /// <summary>
    /// Writes the engine's torque and gear settings into the CarConfig held by CarMovement.
    /// </summary>
    public void SelectEngine(Engine engine) {
        carMovement.carConfig.EngineTorque = engine.torque;
        carMovement.carConfig.GearSettings = engine.gear;
        activeEngine = engine;
    }

    public void UseEngine(Engine engine) {
        if (!activeEngine.Equals(engine)) { SelectEngine(engine); }
        PlayerPrefs.SetString(carId + "engine", engine.id);
    }

    /// <summary>
    /// Pushes road grip to the wheels, and the handling property later reads it back from
    /// activeHandling.
    /// </summary>
    public void SelectHandling(Handling handling) {
        carMovement.wheels.setRoadGrip(handling.roadGrip);
        activeHandling = handling;
    }
    public void UseHandling(Handling handling) {
        if (!activeHandling.Equals(handling)) { SelectHandling(handling); }
        PlayerPrefs.SetString(carId + "handling", handling.id);
    }

    /// <summary>
    /// Copies brake force into CarConfig.BreakePower.
    /// </summary>
    public void SelectBrake(Brake brake) {
        carMovement.carConfig.BreakePower = brake.brakeForce;
        activeBrake = brake;
    }

    public void UseBrake(Brake brake) {
        if (!activeBrake.Equals(brake)) { SelectBrake(brake); }
        PlayerPrefs.SetString(carId + "brake", brake.id);
    }

    /// <summary>
    /// Air suspension uses the stored adjustable heights; any other suspension uses the part's
    /// fixed front and rear heights.
    /// </summary>
    public void SelectSuspension(Suspension suspension) {
        carMovement.wheels.setFrontSuspensionHeight(suspension.air ? suspension.airFrontHeight : suspension.frontSuspensionHeight);
        carMovement.wheels.setRearSuspensionHeight(suspension.air ? suspension.airRearHeight : suspension.rearSuspensionHeight);
        activeSuspension = suspension;
    }

    public void UseSuspension(Suspension suspension) {
        if (!activeSuspension.Equals(suspension)) { SelectSuspension(suspension); }
        PlayerPrefs.SetString(carId + "suspension", suspension.id);
    }

    /// <summary>
    /// Checks the categories in order and returns true on the first list that holds the id. A null
    /// id takes the saved-selection path in each Get, so it returns true whenever any list is
    /// non-empty.
    /// </summary>
    public bool containsID(string id) {
        if (GetPaint(id) != null) { return true; }
        if (GetSpoiler(id) != null) { return true; }
        if (GetRoof(id) != null) { return true; }
        if (GetRim(id) != null) { return true; }
        if (GetEngine(id) != null) { return true; }
        if (GetBrake(id) != null) { return true; }
        if (GetHandling(id) != null) { return true; }
        if (GetSuspension(id) != null) { return true; }
        return false;
    }
    /// <summary>
    /// Buys from the first category whose list holds the id, checking paint first and suspension
    /// last, so an id shared by two categories buys only the earlier one. Returns ProductNotFound
    /// when no list matches.
    /// </summary>
    public PurchaseResult buyCarProperty(string id) {
        Paint paint = GetPaint(id);
        if(paint != null) { return paint.Buy(); }
        Spoiler spoiler = GetSpoiler(id);
        if (spoiler != null) { return spoiler.Buy(); }
        Roof roof = GetRoof(id);
        if (roof != null) { return roof.Buy(); }
        Rim rim = GetRim(id);
        if (rim != null) { return rim.Buy(); }
        Engine engine = GetEngine(id);
        if (engine != null) { return engine.Buy(); }
        Brake brake = GetBrake(id);
        if (brake != null) { return brake.Buy(); }
        Handling handling = GetHandling(id);
        if (handling != null) { return handling.Buy(); }
        Suspension suspension = GetSuspension(id);
        if (suspension != null) { return suspension.Buy(); }
        
        return PurchaseResult.ProductNotFound;
    }

    /// <summary>
    /// With no id, it searches for the saved paint id (empty string when unsaved), so the recursion
    /// goes only one level deep, and it falls back to the first paint, or null for an empty list.
    /// With an id, it returns the first paint whose id matches, else null.
    /// </summary>
    public Paint GetPaint(string id = null) { 
        if(id == null) {
            Paint cp = GetPaint(PlayerPrefs.GetString(carId + "paint", string.Empty));
            if (cp == null) {
                return paintList.Count > 0 ? paintList[0] : null;
            } else {
                return cp;
            }

        } else {
            foreach(Paint paint in paintList) {
                if (paint.id.Equals(id)) { return paint; }
            }
        }
        
        return null; 
    }
    /// <summary>
    /// Same lookup as GetPaint, over spoilerList and the spoiler key.
    /// </summary>
    public Spoiler GetSpoiler(string id = null) {
        if (id == null) {
            Spoiler spoiler = GetSpoiler(PlayerPrefs.GetString(carId + "spoiler", string.Empty));
            if (spoiler == null) {
                return spoilerList.Count > 0 ? spoilerList[0] : null;
            } else {
                return spoiler;
            }
        } else {
            foreach (Spoiler spoiler in spoilerList) {
                if (spoiler.id.Equals(id)) { return spoiler; }
            }
        }
        return null;
    }
    /// <summary>
    /// Same lookup as GetPaint, over roofList and the roof key.
    /// </summary>
    public Roof GetRoof(string id = null) {
        if (id == null) {
            Roof roof = GetRoof(PlayerPrefs.GetString(carId + "roof", string.Empty));
            if (roof == null) {
                return roofList.Count > 0 ? roofList[0] : null;
            } else {
                return roof;
            }
        } else {
            foreach (Roof roof in roofList) {
                if (roof.id.Equals(id)) { return roof; }
            }
        }

        return null;
    }
    /// <summary>
    /// Same lookup as GetPaint, over rimList and the rim key.
    /// </summary>
    public Rim GetRim(string id = null) {
        if (id == null) {
            Rim rim = GetRim(PlayerPrefs.GetString(carId + "rim", string.Empty));
            if (rim == null) {
                return rimList.Count > 0 ? rimList[0] : null;
            } else {
                return rim;
            }
        } else {
            foreach (Rim rim in rimList) {
                if (rim.id.Equals(id)) { return rim; }
            }
        }
        return null;
    }
    /// <summary>
    /// Same lookup as GetPaint, over engineList and the engine key.
    /// </summary>
    public Engine GetEngine(string id = null) {
        if (id == null) {
            Engine engine = GetEngine(PlayerPrefs.GetString(carId + "engine", string.Empty));
            if(engine == null) {
                return engineList.Count > 0 ? engineList[0] : null;
            } else {
                return engine;
            }
        } else {
            foreach (Engine engine in engineList) {
                if (engine.id.Equals(id)) { return engine; }
            }
        }
        return null;
    }
    /// <summary>
    /// Same lookup as GetPaint, over brakeList and the brake key.
    /// </summary>
    public Brake GetBrake(string id = null) {
        if (id == null) {
            Brake brake = GetBrake(PlayerPrefs.GetString(carId + "brake", string.Empty));
            if(brake == null) {
                return brakeList.Count > 0 ? brakeList[0] : null;
            } else {
                return brake;
            }
        } else {
            foreach (Brake brake in brakeList) {
                if (brake.id.Equals(id)) { return brake; }
            }
        }
        return null;
    }
    /// <summary>
    /// Same lookup as GetPaint, over handlingList and the handling key.
    /// </summary>
    public Handling GetHandling(string id = null) {
        if (id == null) {
            Handling handling = GetHandling(PlayerPrefs.GetString(carId + "handling", string.Empty));
            if(handling == null) {
                return handlingList.Count > 0 ? handlingList[0] : null;
            } else {
                return handling;
            }
        } else {
            foreach (Handling handling in handlingList) {
                if (handling.id.Equals(id)) { return handling; }
            }
        }
        return null;
    }
    /// <summary>
    /// Same lookup as GetPaint, over suspensionList and the suspension key.
    /// </summary>
    public Suspension GetSuspension(string id = null) {
        if (id == null) {
            Suspension suspension = GetSuspension(PlayerPrefs.GetString(carId + "suspension", string.Empty));
            if(suspension == null) {
                return suspensionList.Count > 0 ? suspensionList[0] : null;
            } else {
                return suspension;
            }
        } else {
            foreach (Suspension suspension in suspensionList) {
                if (suspension.id.Equals(id)) { return suspension; }
            }
        }
        return null;
    }
}

/// <summary>
/// A priced roof option whose ownership is stored encrypted under its own id with no car prefix, so
/// every car that lists the same id shares the purchase.
/// </summary>
[System.Serializable]
public class Roof {
    public string id = string.Empty;
    public int price;
    public Sprite image;
    public GameObject roof;

    /// <summary>
    /// An empty id becomes the absolute hash code as text, the same rule CarProperties uses for
    /// carId.
    /// </summary>
    public Roof() {
        if (id.Equals(string.Empty)) {
            id = Mathf.Abs(GetHashCode()).ToString();
        }
    }

    /// <summary>
    /// True when this roof's id is the selection saved for the given car.
    /// </summary>
    public bool used(string carId) { 
        return PlayerPrefs.GetString(carId + "roof", string.Empty).Equals(id); 
    }
    /// <summary>
    /// Ownership is checked before money, so a free or owned part returns AlreadyPurchased. E.g.
    /// with money 500 and price 300, the encrypted Purchased status is stored and money drops to
    /// 200; with money 200, nothing is written and DeficientMoney is returned.
    /// </summary>
    public PurchaseResult Buy() {
        if (purchased)
            return PurchaseResult.AlreadyPurchased;

        if(PlayerPrefsManager.money < price)
            return PurchaseResult.DeficientMoney;

        PlayerPrefs.SetString(id, Encryption.Encrypt(PurchaseStatus.Purchased.ToString()));
        PlayerPrefsManager.money -= price;
        return PurchaseResult.PurchaseSuccessful;
    }
    /// <summary>
    /// Price 0 counts as owned; otherwise the key must exist and its value must decrypt to the
    /// Purchased status name.
    /// </summary>
    public bool purchased {
        get {
            if (price == 0) { return true; }
            if (!PlayerPrefs.HasKey(id)) { return false; }
            return Encryption.Decrypt(PlayerPrefs.GetString(id, string.Empty)).Equals(PurchaseStatus.Purchased.ToString()) ? true : false;
        }
    }
}

/// <summary>
/// Spoiler option with the same id, selection and purchase rules as Roof; SelectSpoiler toggles its
/// object.
/// </summary>
[System.Serializable]
public class Spoiler {
    public string id = string.Empty;
    public int price;
    public Sprite image;
    public GameObject spoiler;

    public Spoiler() {
        if (id.Equals(string.Empty)) {
            id = Mathf.Abs(GetHashCode()).ToString();
        }
    }

    public bool used(string carId) { 
        return PlayerPrefs.GetString(carId + "spoiler", string.Empty).Equals(id); 
    }
    public PurchaseResult Buy() {
        if (purchased)
            return PurchaseResult.AlreadyPurchased;

        if (PlayerPrefsManager.money < price)
            return PurchaseResult.DeficientMoney;

        PlayerPrefs.SetString(id, Encryption.Encrypt(PurchaseStatus.Purchased.ToString()));
        PlayerPrefsManager.money -= price;
        return PurchaseResult.PurchaseSuccessful;
    }
    public bool purchased {
        get {
            if (price == 0) { return true; }
            if (!PlayerPrefs.HasKey(id)) { return false; }
            return Encryption.Decrypt(PlayerPrefs.GetString(id, string.Empty)).Equals(PurchaseStatus.Purchased.ToString()) ? true : false;
        }
    }
}

/// <summary>
/// Rim option with Roof's purchase rules; SelectRim clones its object onto three wheels and applies
/// its radius.
/// </summary>
[System.Serializable]
public class Rim {
    public string id = string.Empty;
    public int price;    
    public Sprite image;
    public GameObject rim;

    public List<Paint> paints = new List<Paint>();    
    public int materialIndex;
    public float radius;

    public Rim() {
        if (id.Equals(string.Empty)) {
            id = Mathf.Abs(GetHashCode()).ToString();
        }
    }

    public bool used(string carId) { 
        return PlayerPrefs.GetString(carId + "rim", string.Empty).Equals(id); 
    }
    public PurchaseResult Buy() {
        if (purchased)
            return PurchaseResult.AlreadyPurchased;

        if (PlayerPrefsManager.money < price)
            return PurchaseResult.DeficientMoney;

        PlayerPrefs.SetString(id, Encryption.Encrypt(PurchaseStatus.Purchased.ToString()));
        PlayerPrefsManager.money -= price;
        return PurchaseResult.PurchaseSuccessful;
    }
    public bool purchased {
        get {
            if (price == 0) { return true; }
            if (!PlayerPrefs.HasKey(id)) { return false; }
            return Encryption.Decrypt(PlayerPrefs.GetString(id, string.Empty)).Equals(PurchaseStatus.Purchased.ToString()) ? true : false;
        }
    }
}

/// <summary>
/// Paint option applied as the body material colour, with the same purchase rules as Roof.
/// </summary>
[System.Serializable]
public class Paint {
    public string id = string.Empty;
    public int price;
    public Color color = Color.white;

    public Paint() {
        if (id.Equals(string.Empty)) {
            id = Mathf.Abs(GetHashCode()).ToString();
        }
    }

    public bool used(string carId) { return PlayerPrefs.GetString(carId + "paint", string.Empty).Equals(id); }

    public PurchaseResult Buy() {
        if (purchased)
            return PurchaseResult.AlreadyPurchased;

        if (PlayerPrefsManager.money < price)
            return PurchaseResult.DeficientMoney;

        PlayerPrefs.SetString(id, Encryption.Encrypt(PurchaseStatus.Purchased.ToString()));
        PlayerPrefsManager.money -= price;
        return PurchaseResult.PurchaseSuccessful;
    }

    public bool purchased {
        get {
            if (price == 0) { return true; }
            if (!PlayerPrefs.HasKey(id)) { return false; }
            return Encryption.Decrypt(PlayerPrefs.GetString(id, string.Empty)).Equals(PurchaseStatus.Purchased.ToString()) ? true : false;
        }
    }
}

/// <summary>
/// Engine option whose torque and gear set feed CarConfig and the acceleration and maxSpeed
/// estimates.
/// </summary>
[System.Serializable]
public class Engine {
    public string id = string.Empty;
    public int price;
    public Sprite image;
    public int torque;
    public Gear gear = new Gear();
    

    public Engine() {
        if (id.Equals(string.Empty)) {
            id = Mathf.Abs(GetHashCode()).ToString();
        }
    }
        

    public bool used(string carId) { 
        return PlayerPrefs.GetString(carId + "engine", string.Empty).Equals(id); 
    }

    public PurchaseResult Buy() {
        if (purchased)
            return PurchaseResult.AlreadyPurchased;

        if (PlayerPrefsManager.money < price)
            return PurchaseResult.DeficientMoney;

        PlayerPrefs.SetString(id, Encryption.Encrypt(PurchaseStatus.Purchased.ToString()));
        PlayerPrefsManager.money -= price;
        return PurchaseResult.PurchaseSuccessful;
    }

    public bool purchased {
        get {
            if (price == 0) { return true; }
            if (!PlayerPrefs.HasKey(id)) { return false; }
            return Encryption.Decrypt(PlayerPrefs.GetString(id, string.Empty)).Equals(PurchaseStatus.Purchased.ToString()) ? true : false;
        }
    }
}

/// <summary>
/// Brake option whose brakeForce SelectBrake copies into CarConfig, with Roof's purchase rules.
/// </summary>
[System.Serializable]
public class Brake {
    public string id = string.Empty;
    public int price;
    public Sprite image;
    public int brakeForce;

    public Brake() {
        if (id.Equals(string.Empty)) {
            id = Mathf.Abs(GetHashCode()).ToString();
        }
    }
        

    public bool used(string carId) { 
        return PlayerPrefs.GetString(carId + "brake", string.Empty).Equals(id); 
    }

    public PurchaseResult Buy() {
        if (purchased)
            return PurchaseResult.AlreadyPurchased;

        if (PlayerPrefsManager.money < price)
            return PurchaseResult.DeficientMoney;

        PlayerPrefs.SetString(id, Encryption.Encrypt(PurchaseStatus.Purchased.ToString()));
        PlayerPrefsManager.money -= price;
        return PurchaseResult.PurchaseSuccessful;
    }

    public bool purchased {
        get {
            if (price == 0) { return true; }
            if (!PlayerPrefs.HasKey(id)) { return false; }
            return Encryption.Decrypt(PlayerPrefs.GetString(id, string.Empty)).Equals(PurchaseStatus.Purchased.ToString()) ? true : false;
        }
    }
}

/// <summary>
/// Handling option whose roadGrip goes to the wheels and scales the acceleration estimate.
/// </summary>
[System.Serializable]
public class Handling {
    public string id = string.Empty;
    public int price;
    public Sprite image;
    public float roadGrip;

    public Handling() {
        if (id.Equals(string.Empty)) {
            id = Mathf.Abs(GetHashCode()).ToString();
        }
    }

    public PurchaseResult Buy() {
        if (purchased)
            return PurchaseResult.AlreadyPurchased;

        if (PlayerPrefsManager.money < price)
            return PurchaseResult.DeficientMoney;

        PlayerPrefs.SetString(id, Encryption.Encrypt(PurchaseStatus.Purchased.ToString()));
        PlayerPrefsManager.money -= price;
        return PurchaseResult.PurchaseSuccessful;
    }
        

    public bool used(string carId) { 
        return PlayerPrefs.GetString(carId + "handling", string.Empty).Equals(id); 
    }

    public bool purchased {
        get {
            if (price == 0) { return true; }
            if (!PlayerPrefs.HasKey(id)) { return false; }
            return Encryption.Decrypt(PlayerPrefs.GetString(id, string.Empty)).Equals(PurchaseStatus.Purchased.ToString()) ? true : false;
        }
    }
}

/// <summary>
/// Suspension option; when air is true, its heights can be adjusted and are stored under the part
/// id, this class's own carId and a suffix of 0 for front or 1 for rear.
/// </summary>
[System.Serializable]
public class Suspension {
    public string id = string.Empty;
    public int price;
    public Sprite image;
    public bool air;
    public float frontSuspensionHeight;
    public float rearSuspensionHeight;
    public string carId = string.Empty;

    public Suspension() {
        if (id.Equals(string.Empty)) {
            id = Mathf.Abs(GetHashCode()).ToString();
        }
    }

    /// <summary>
    /// Non-air parts return the fixed front height. Air parts decrypt and parse the stored value,
    /// defaulting to the encrypted Constants.SUSPENSION_HEIGHT.MAX text when the key is unset. The
    /// setter writes whether or not air is set, and writing with ToString and reading with
    /// float.Parse both use the current culture.
    /// </summary>
    public float airFrontHeight {
        get { return !air ? frontSuspensionHeight : float.Parse(Encryption.Decrypt(PlayerPrefs.GetString(id + carId + "0", Encryption.Encrypt(Constants.SUSPENSION_HEIGHT.MAX.ToString())))); }
        set { PlayerPrefs.SetString(id + carId + "0", Encryption.Encrypt(value.ToString())); }
    }
    /// <summary>
    /// Rear counterpart of airFrontHeight, stored under the 1 suffix.
    /// </summary>
    public float airRearHeight {
        get { return !air ? rearSuspensionHeight : float.Parse(Encryption.Decrypt(PlayerPrefs.GetString(id + carId + "1", Encryption.Encrypt(Constants.SUSPENSION_HEIGHT.MAX.ToString())))); }
        set { PlayerPrefs.SetString(id + carId + "1", Encryption.Encrypt(value.ToString())); }
    }

    /// <summary>
    /// Same check-owned, check-money, record-then-charge order as Roof.Buy.
    /// </summary>
    public PurchaseResult Buy() {
        if (purchased)
            return PurchaseResult.AlreadyPurchased;

        if (PlayerPrefsManager.money < price)
            return PurchaseResult.DeficientMoney;

        PlayerPrefs.SetString(id, Encryption.Encrypt(PurchaseStatus.Purchased.ToString()));
        PlayerPrefsManager.money -= price;
        return PurchaseResult.PurchaseSuccessful;
    }

    public bool used(string carId) { 
        return PlayerPrefs.GetString(carId + "suspension", string.Empty).Equals(id); 
    }

    public bool purchased {
        get {
            if (price == 0) { return true; }
            if (!PlayerPrefs.HasKey(id)) { return false; }
            return Encryption.Decrypt(PlayerPrefs.GetString(id, string.Empty)).Equals(PurchaseStatus.Purchased.ToString()) ? true : false;
        }
    }
}
