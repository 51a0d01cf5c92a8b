/*
 * Drives the garage menu to check that each upgrade kind lists its items, shows a picked item on
 * the car, sells it, applies it with Use, and puts back the kept setup on Back. The kinds table
 * pairs each kind name with a probe that finds which list item the car shows now, read from the
 * body colour, active parts, wheel colliders or car config. List finds the matching field by
 * reflection, so each kind name must match a field named as the name in lower case plus "List".
 * Money is set directly on PlayerPrefsManager; purchases go through buyCarProperty or the Buy
 * button.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GarageTests : GameTest
{
    const string Canvas = "Canvas/", Mod = "Canvas/ModificationPanel/";

    /// <summary>
    /// Read on every access, so after LoadGarage reloads the scene the helpers see the garage's
    /// current car.
    /// </summary>
    static CarProperties Car => GarageManager.instance.activeCarProperties;
    /// <summary>
    /// Front is the front-left wheel and Rear the rear-right wheel; the probes compare both, so a
    /// change applied to only one axle does not count as shown.
    /// </summary>
    static WheelCollider Front => Car.CarMovement.wheels.frontWheels.FrontLeft.wheelCollider;
    static WheelCollider Rear => Car.CarMovement.wheels.rearWheels.RearRight.wheelCollider;

    // Each kind and the index of its item that the car shows.
    static readonly (string name, Func<CarProperties, int> shown)[] kinds =
    {
        ("Paint", c => c.paintList.FindIndex(x => x.color == c.bodyMesh.material.color)),
        ("Spoiler", c => c.spoilerList.FindIndex(x => x.spoiler.activeSelf)),
        ("Roof", c => c.roofList.FindIndex(x => x.roof.activeSelf)),
        ("Rim", c => c.rimList.FindIndex(x => x.rim.activeSelf && x.radius == Front.radius && Rear.radius == x.radius)),
        ("Engine", c => c.engineList.FindIndex(x => x.torque == c.CarMovement.carConfig.EngineTorque)),
        ("Brake", c => c.brakeList.FindIndex(x => x.brakeForce == c.CarMovement.carConfig.BreakePower)),
        ("Handling", c => c.handlingList.FindIndex(x => x.roadGrip == Rear.sidewaysFriction.stiffness)),
        ("Suspension", c => c.suspensionList.FindIndex(x => x.airFrontHeight == Front.suspensionDistance && x.airRearHeight == Rear.suspensionDistance)),
    };

    /// <summary>
    /// For example, "Handling" becomes handlingList; if no such field exists, GetField returns null
    /// and the call throws.
    /// </summary>
    static IList List(string kind) => (IList)typeof(CarProperties).GetField(kind.ToLower() + "List").GetValue(Car);

    /// <summary>
    /// One frame after the click lets the UI apply it before the next assertion.
    /// </summary>
    static void Press(string path)
    {
        Click(path);
        Frames(1);
    }

    /// <summary>
    /// Loads the garage, then goes through its Garage and Modify buttons to reach the kind buttons.
    /// </summary>
    static void OpenModification()
    {
        LoadGarage();
        Frames(1);
        Press(Canvas + "FirstPanel/GarageButton");
        Press(Canvas + "CarChangePanel/ModifyButton");
    }

    /// <summary>
    /// Item i is child i of the list content, in the same order as the kind's list.
    /// </summary>
    static Transform Item(int i) => Obj(Canvas + "ModificationListScrollView/Content").transform.GetChild(i);

    static void Pick(int i)
    {
        Item(i).GetComponent<Button>().onClick.Invoke();
        Frames(1);
    }

    /// <summary>
    /// Correct is the tick on the item in use; a blue IconBg marks an owned item and red one not
    /// owned.
    /// </summary>
    static bool Ticked(int i) => Item(i).Find("Correct").gameObject.activeSelf;
    static Sprite Bg(int i) => Item(i).Find("IconBg").GetComponent<Image>().sprite;
    static bool Blue(int i) => Bg(i) == MenuUI.instance.BlueButton;
    static bool Active(string path) => Obj(Canvas + path).activeSelf;
    static float Bar(string name) => Obj(Canvas + "CarFeaturesPanel/" + name + "Bar").GetComponent<Image>().fillAmount;

    [Fact]
    public void EachKindListsPreviewsAndKeepsItsItems()
    {
        OpenModification();
        // Enough money for every item; the purchases below still go through buyCarProperty, not
        // the Buy button.
        PlayerPrefsManager.money = 100000;
        foreach (var (name, shown) in kinds)
        {
            IList list = List(name);
            Press(Mod + name + "Button");
            Assert.Equal(list.Count, Obj(Canvas + "ModificationListScrollView/Content").transform.childCount);
            for (int i = 0; i < list.Count; i++)
            {
                // The title is kind, number from 1, and price with thousands separators, for
                // example "Paint 2 (1,500$)"; dynamic is used because each kind's item type
                // differs.
                Assert.Equal(name + " " + (i + 1) + " (" + ((dynamic)list[i]).price.ToString("#,##0") + "$)", Item(i).Find("Title").GetComponent<Text>().text);
                // Only item 0 starts owned, shown blue, and ticked as in use.
                Assert.Same(i == 0 ? MenuUI.instance.BlueButton : MenuUI.instance.RedButton, Bg(i));
                Assert.Equal(i == 0, Ticked(i));
            }
            // Picking an item that is not owned shows it on the car and offers Buy, not Use.
            Pick(1);
            Assert.Equal(1, shown(Car));
            Assert.True(Active("BuyButton"));
            Assert.False(Active("UseButton"));

            // Bought outside the UI, so Back still puts item 0 back; reopening the kind then shows
            // item 1 blue and offers Use.
            Assert.Equal(PurchaseResult.PurchaseSuccessful, Car.buyCarProperty(((dynamic)list[1]).id));
            Press(Canvas + "BackButton");
            Assert.Equal(0, shown(Car));
            Press(Mod + name + "Button");
            Assert.True(Blue(1));
            Pick(1);
            Assert.False(Active("BuyButton"));
            Assert.True(Active("UseButton"));
            // Use moves the tick to item 1 and hides Use, and Back now leaves item 1 on the car.
            Press(Canvas + "UseButton");
            Assert.True(Ticked(1));
            Assert.False(Ticked(0));
            Assert.False(Active("UseButton"));
            Press(Canvas + "BackButton");
            Assert.Equal(1, shown(Car));
        }
        // Reloading the garage checks that every kind's item 1 was saved and is shown again.
        LoadGarage();
        Frames(1);
        foreach (var (name, shown) in kinds)
            Assert.Equal(1, shown(Car));
    }

    [Fact]
    public void BuyingAsksForTheShopOrTakesThePrice()
    {
        OpenModification();
        // 1000 is less than paint item 1's price of 1500, as the later drop from 1600 to 100
        // shows, so Buy opens the shop dialog.
        PlayerPrefsManager.money = 1000;
        Press(Mod + "PaintButton");
        Pick(1);
        Press(Canvas + "BuyButton");
        Assert.True(Active("DialogPanel/DialogWindow"));
        Assert.Equal("WARNING!", TextOf(Canvas + "DialogPanel/DialogWindow/DialogTitle"));
        Assert.Equal("You do not have enough money. Do you want to go to the shop?", TextOf(Canvas + "DialogPanel/DialogWindow/DialogMessage"));
        Assert.Equal("YES", TextOf(Canvas + "DialogPanel/DialogWindow/YesButton/YesButtonText"));
        Assert.Equal("NO", TextOf(Canvas + "DialogPanel/DialogWindow/NoButton/NoButtonText"));
        // No closes the dialog and returns to the list with nothing bought or spent.
        Press(Canvas + "DialogPanel/DialogWindow/NoButton");
        Assert.False(Active("DialogPanel/DialogWindow"));
        Assert.True(Active("ModificationListScrollView"));
        Assert.False(Car.paintList[1].purchased);
        Assert.Equal(1000, PlayerPrefsManager.money);

        Press(Canvas + "BuyButton");
        // Yes leaves the modification screens for FirstPanel with ShopPanel open.
        Press(Canvas + "DialogPanel/DialogWindow/YesButton");
        Assert.False(Active("DialogPanel/DialogWindow"));
        Assert.True(Active("FirstPanel"));
        Assert.True(Active("ShopPanel"));
        Assert.False(Active("ModificationListScrollView") || Active("ModificationPanel") || Active("CarChangePanel"));

        // With 1600 the Buy succeeds; it both owns and uses the item, paints the body red and
        // hides Buy. Picking item 0 then offers Use only, and picking the item in use offers
        // neither.
        PlayerPrefsManager.money = 1600;
        Press(Canvas + "FirstPanel/GarageButton");
        Press(Canvas + "CarChangePanel/ModifyButton");
        Press(Mod + "PaintButton");
        Pick(1);
        Press(Canvas + "BuyButton");
        Assert.Equal(100, PlayerPrefsManager.money);
        Assert.True(Blue(1) && Ticked(1) && !Ticked(0));
        Assert.Equal(Color.red, Car.bodyMesh.material.color);
        Assert.False(Active("BuyButton"));
        Pick(0);
        Assert.False(Active("BuyButton"));
        Assert.True(Active("UseButton"));
        Pick(1);
        Assert.False(Active("BuyButton") || Active("UseButton"));
        Assert.Equal(100, PlayerPrefsManager.money);
    }

    [Fact]
    public void BackPutsTheKeptSetupBackThenReturnsToTheCarChangePanel()
    {
        OpenModification();
        float acceleration = Bar("Acceleration");
        Press(Mod + "EngineButton");
        Pick(2);
        // Engine item 2 shows 800 torque and moves the acceleration bar; since it was neither
        // bought nor used, Back restores 400 and the bar.
        Assert.Equal(800, Car.CarMovement.carConfig.EngineTorque);
        Assert.NotEqual(acceleration, Bar("Acceleration"));
        Press(Canvas + "BackButton");
        Assert.Equal(400, Car.CarMovement.carConfig.EngineTorque);
        Assert.Equal(acceleration, Bar("Acceleration"));
        Assert.True(Active("ModificationPanel") && Active("CarFeaturesPanel"));
        Assert.False(Active("ModificationListScrollView"));
        // A second Back, from the kind buttons, returns to CarChangePanel.
        Press(Canvas + "BackButton");
        Assert.True(Active("CarChangePanel"));
        Assert.False(Active("ModificationPanel"));
    }

    [Fact]
    public void EngineBrakeAndHandlingItemsMoveTheStatBars()
    {
        OpenModification();
        // Equals 2.829 / 6, about 0.4715; MaxSpeed is torque times this over 400, so 400 gives
        // about 0.47 and 800 about 0.94, still no more than 1.
        float gears = (1 / 4f + 1 / 2.5f + 1 / 1.8f + 1 / 1.4f + 1 / 1.1f) / 6;
        // Acceleration is torque times a factor over 7000, and the handling item changes that
        // factor: stock 400 × 2 / 7000 is about 0.114, and the Last bar is 800 × 2.8 / 7000 =
        // 0.32.
        Assert.Equal(400 * 2 / 7000f, Bar("Acceleration"), 4);
        Assert.Equal(800 * 2.8f / 7000f, Bar("AccelerationLast"), 4);
        Assert.Equal(400 * gears / 400, Bar("MaxSpeed"), 4);
        Assert.Equal(800 * gears / 400, Bar("MaxSpeedLast"), 4);
        Assert.True(Bar("MaxSpeedLast") <= 1);
        Assert.Equal(1 / 2.5f, Bar("Handling"), 4);
        // Brake is brake force over 4000: 1500 gives 0.375, and brake item 1's 3000 gives 0.75.
        Assert.Equal(1500 / 4000f, Bar("Brake"), 4);
        Assert.Equal(3000 / 4000f, Bar("BrakeLast"), 4);

        Press(Mod + "EngineButton");
        Pick(1);
        Assert.Equal(600 * 2 / 7000f, Bar("Acceleration"), 4);
        Assert.Equal(600 * gears / 400, Bar("MaxSpeed"), 4);
        Press(Canvas + "BackButton");
        Press(Mod + "BrakeButton");
        Pick(1);
        Assert.Equal(3000 / 4000f, Bar("Brake"), 4);
        Press(Canvas + "BackButton");
        Press(Mod + "HandlingButton");
        Pick(1);
        // Handling item 1 raises the acceleration factor from 2 to 2.8 but leaves MaxSpeed and
        // Brake at their stock values.
        Assert.Equal(1.8f / 2.5f, Bar("Handling"), 4);
        Assert.Equal(400 * 2.8f / 7000f, Bar("Acceleration"), 4);
        Assert.Equal(400 * gears / 400, Bar("MaxSpeed"), 4);
        Assert.Equal(1500 / 4000f, Bar("Brake"), 4);
    }

    [Fact]
    public void AirSuspensionSlidersSetAndKeepTheHeights()
    {
        OpenModification();
        PlayerPrefsManager.money = 4000;
        Press(Mod + "SuspensionButton");
        // The AirSuspension panel follows the picked item: it shows for item 1 and hides for item
        // 0.
        Assert.False(Active("AirSuspension"));
        Pick(1);
        Assert.True(Active("AirSuspension"));
        Pick(0);
        Assert.False(Active("AirSuspension"));
        Pick(1);
        Press(Canvas + "BuyButton");
        Assert.True(Active("AirSuspension"));
        // Buying the air item sets the front height to SUSPENSION_HEIGHT.MAX.
        Assert.Equal(Constants.SUSPENSION_HEIGHT.MAX, Front.suspensionDistance);

        // A slider sets its height at once, with no frame: rear 0.5 gives 0.125 and front 0.2
        // gives 0.08, each leaving the other axle alone.
        Obj(Canvas + "AirSuspension/RearHeightSlider").GetComponent<Slider>().value = 0.5f;
        Assert.Equal(0.125f, Rear.suspensionDistance, 5);
        Assert.Equal(Constants.SUSPENSION_HEIGHT.MAX, Front.suspensionDistance, 5);
        Obj(Canvas + "AirSuspension/FrontHeightSlider").GetComponent<Slider>().value = 0.2f;
        Assert.Equal(0.08f, Front.suspensionDistance, 5);
        Assert.Equal(0.125f, Rear.suspensionDistance, 5);
        Press(Canvas + "BackButton");
        Assert.False(Active("AirSuspension"));

        // Reloading keeps the slider heights, while a new air Suspension for another car starts at
        // MAX.
        LoadGarage();
        Frames(1);
        Assert.Equal(0.08f, Front.suspensionDistance, 5);
        Assert.Equal(0.125f, Rear.suspensionDistance, 5);
        Assert.Equal(Constants.SUSPENSION_HEIGHT.MAX, new Suspension { id = "suspension1", air = true, carId = "car2" }.airFrontHeight);
    }

    [Fact]
    public void PurchaseRulesAndSavedValues()
    {
        // Calls buyCarProperty directly, without the menu, for each kind's free item 0 and paid
        // item 1.
        LoadGarage();
        Frames(1);
        foreach (var (name, _) in kinds)
        {
            IList list = List(name);
            string free = ((dynamic)list[0]).id, paid = ((dynamic)list[1]).id;
            int price = ((dynamic)list[1]).price;
            // One below the price gives DeficientMoney and leaves the item unbought; item 0
            // reports AlreadyPurchased; the exact price succeeds, leaves 0 money, and a repeat
            // reports AlreadyPurchased.
            PlayerPrefsManager.money = price - 1;
            Assert.Equal(PurchaseResult.DeficientMoney, Car.buyCarProperty(paid));
            Assert.False(((dynamic)list[1]).purchased);
            Assert.Equal(PurchaseResult.AlreadyPurchased, Car.buyCarProperty(free));
            PlayerPrefsManager.money = price;
            Assert.Equal(PurchaseResult.PurchaseSuccessful, Car.buyCarProperty(paid));
            Assert.True(((dynamic)list[1]).purchased);
            Assert.Equal(PurchaseResult.AlreadyPurchased, Car.buyCarProperty(paid));
            Assert.Equal(0, PlayerPrefsManager.money);
        }
        // An unknown id gives ProductNotFound.
        Assert.Equal(PurchaseResult.ProductNotFound, Car.buyCarProperty("none"));

        PlayerPrefsManager.money = 1234;
        // Money is stored under "Money" in a form other than its plain text but reads back as
        // 1234.
        Assert.NotEqual("1234", PlayerPrefs.GetString("Money"));
        Assert.Equal(1234, PlayerPrefsManager.money);
        // Each sample must come out of Encrypt changed and go back to itself through Decrypt,
        // including non-ASCII text.
        foreach (string value in new[] { "Purchased", "0.125", "", "çok para" })
        {
            string saved = Encryption.Encrypt(value);
            Assert.NotEqual(value, saved);
            Assert.Equal(value, Encryption.Decrypt(saved));
        }
    }
}
