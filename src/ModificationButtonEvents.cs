/*
 * Builds the garage modification list and drives buying and equipping car parts. Each category
 * handler empties the list content and adds one row per part in the active car's list. It colours
 * each row by whether the part is bought and used, and wires a click that previews the part and
 * shows either the shared buy button or the shared use button. GeneralClickEvent then swaps the
 * panels and installs a back-button chain: list, then modification panel, then car change panel.
 * Purchases pass through BuyProperty, which either rebuilds the same category or offers a jump to
 * the shop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ModificationButtonEvents : MonoBehaviour
{
    /// <summary>
    /// Parameterless callback type that ProcessStart runs after its delay.
    /// </summary>
    delegate void ProcessFunction();
    /// <summary>
    /// Parent of the list rows. Every category handler empties it and then refills it with fresh
    /// rows.
    /// </summary>
    public Transform modificationListContent;
    /// <summary>
    /// Sprite used for every paint row. The row icon's colour is set to the paint colour, so one
    /// sprite serves all paints.
    /// </summary>
    public Sprite iconCar;
    /// <summary>
    /// Row prefab. Its root must carry a Button and it needs children named Correct, Icon, IconBg
    /// and Title. Transform.Find returns null for a missing child, and the gameObject or
    /// GetComponent call after it then throws.
    /// </summary>
    public GameObject ScrollViewItem;
    /// <summary>
    /// Toggled only by suspension row clicks, following the air flag of the last clicked
    /// suspension. The first back press from the list hides it.
    /// </summary>
    public GameObject AirSuspension;
    /// <summary>
    /// Shared by every category and every row. A row click clears both buttons' visibility and
    /// listeners, then enables at most one of them for the clicked part.
    /// </summary>
    public Button buyButton, useButton;

    /// <summary>
    /// Runs each time the component is enabled. It hides both buttons and drops their listeners so
    /// closures left from an earlier list session cannot act on parts that are no longer shown.
    /// </summary>
    void OnEnable()
    {
        buyButton.gameObject.SetActive(false);
        buyButton.onClick.RemoveAllListeners();
        useButton.gameObject.SetActive(false);
        useButton.onClick.RemoveAllListeners();
    }

    /// <summary>
    /// Called at the end of each category handler, after the rows exist. featuresActiveSelf is true
    /// for engine, brake and handling, which refresh car stats on click, and false for paint, rim,
    /// spoiler, roof and suspension.
    /// </summary>
    public void GeneralClickEvent(bool featuresActiveSelf = true)
    {
        MenuUI.instance.modificationPanel.SetActive(false);
        MenuUI.instance.modificationListScrollView.SetActive(true);
        MenuUI.instance.carFeaturesPanel.SetActive(featuresActiveSelf);
        // y offset 780 while the list is open. The back listener below moves it to 75, and
        // BackClickEvent moves it to 175.
        MenuUI.instance.carFeaturesPanel.GetComponent<RectTransform>().anchoredPosition = Vector2.up * 780;

        // Listeners are replaced rather than added, so one back press runs exactly one step of the
        // chain.
        MenuUI.instance.backButton.onClick.RemoveAllListeners();
        MenuUI.instance.backButton.onClick.AddListener(delegate
        {
            AirSuspension.SetActive(false);
            // Called before setValues so the stats panel is refreshed from the car properties
            // after the default selection has been applied, not from the last previewed row.
            GarageManager.instance.activeCarProperties.SelectDefaultProperty();
            CarFeaturesManager.instance.setValues(GarageManager.instance.activeCarProperties);
            MenuUI.instance.modificationPanel.SetActive(true);
            MenuUI.instance.modificationListScrollView.SetActive(false);
            MenuUI.instance.carFeaturesPanel.GetComponent<RectTransform>().anchoredPosition = Vector2.up * 75;
            MenuUI.instance.carFeaturesPanel.SetActive(true);
            // Undoes the 0 or 0.5 transparency that the visual categories set when they opened.
            MenuUI.instance.setTransparancy(0.8f);

            // Rebinding from inside the running listener means the next press goes to
            // BackClickEvent instead of repeating this block.
            MenuUI.instance.backButton.onClick.RemoveAllListeners();
            MenuUI.instance.backButton.onClick.AddListener(delegate
            {
                BackClickEvent();
            });
        });
    }

    /// <summary>
    /// childCount is read once before the loop. Destroy only takes effect at the end of the frame,
    /// so indices stay valid while the loop runs. With 3 rows, GetChild(0), GetChild(1) and
    /// GetChild(2) each resolve to an original row. Rows added later in the same call sit beside
    /// the old ones until that frame ends.
    /// </summary>
    public void scrollViewContentClear()
    {
        int childCount = modificationListContent.childCount;
        for (int i = 0; i < childCount; i++)
        {
            Destroy(modificationListContent.GetChild(i).gameObject);
        }
    }

    #region PaintClickEvent
    /// <summary>
    /// Lists every paint of the active car. All other category handlers copy this flow; their
    /// comments note only how they differ.
    /// </summary>
    public void PaintClickEvent()
    {
        // Paint, rim, spoiler and roof set transparency 0, and suspension sets 0.5. Engine, brake
        // and handling leave it unchanged.
        MenuUI.instance.setTransparancy(0);
        scrollViewContentClear();
        // Read once and captured by every row listener. The listeners keep acting on this car
        // until the next rebuild.
        CarProperties carProperty = GarageManager.instance.activeCarProperties;

        // Row i shows paintList[i], and its title numbers it i + 1.
        for (int i = 0; i < carProperty.paintList.Count; i++)
        {
            Button itemInstance = Instantiate(ScrollViewItem, modificationListContent).GetComponent<Button>();

            GameObject Correct = itemInstance.transform.Find("Correct").gameObject;
            Image Icon = itemInstance.transform.Find("Icon").GetComponent<Image>();
            Image IconBg = itemInstance.transform.Find("IconBg").GetComponent<Image>();
            Text Title = itemInstance.transform.Find("Title").GetComponent<Text>();

            // paint and itemInstance are declared inside the loop body. Each row's lambdas
            // therefore capture their own part and button, not the ones from the last iteration.
            Paint paint = carProperty.paintList[i];

            Icon.sprite = iconCar;
            Icon.color = paint.color;
            // Blue background means bought and red means not bought. It is set only while the row
            // is built, so the rebuilds after Buy and Use are what refresh it.
            if (paint.purchased)
            {
                IconBg.sprite = MenuUI.instance.BlueButton;
            }
            else
            {
                IconBg.sprite = MenuUI.instance.RedButton;
            }
            // The tick marks the paint in use on this car id. Bought and used are tracked
            // separately: a paint can be bought but not used.
            Correct.SetActive(paint.used(carProperty.carId));
            // Row click: previews the paint through SelectPaint, then picks which action button to
            // show.
            itemInstance.onClick.AddListener(delegate
            {
                carProperty.SelectPaint(paint);

                // Cleared first so a listener from a previously clicked row cannot fire for this
                // paint.
                buyButton.gameObject.SetActive(false);
                buyButton.onClick.RemoveAllListeners();
                useButton.gameObject.SetActive(false);
                useButton.onClick.RemoveAllListeners();

                // Three cases. Not bought shows Buy. Bought but not used shows Use. Bought and
                // used shows neither, and that last branch repeats the reset already done above.
                if (!paint.purchased)
                {
                    buyButton.gameObject.SetActive(true);
                    buyButton.onClick.AddListener(delegate
                    {
                        // Trace of a successful buy. BuyProperty rebuilds the list through
                        // PaintClickEvent. This row is then clicked again: it is not yet
                        // destroyed, and the paint now counts as bought but unused, so a Use
                        // listener is installed. useButton.onClick.Invoke then equips the paint
                        // and rebuilds once more. Buying therefore also equips.
                        PurchaseResult vr = paint.Buy();
                        BuyProperty(vr, PaintClickEvent);
                        if(vr.Equals(PurchaseResult.PurchaseSuccessful))
                        {
                            itemInstance.onClick.Invoke();
                            useButton.onClick.Invoke();
                        }
                    });
                }
                else if (!paint.used(carProperty.carId))
                {
                    useButton.gameObject.SetActive(true);
                    useButton.onClick.AddListener(delegate
                    {
                        // A full rebuild follows so the ticks and backgrounds reflect the newly
                        // used paint. Hiding useButton afterwards acts on the shared button.
                        carProperty.UsePaint(paint);

                        PaintClickEvent();

                        useButton.gameObject.SetActive(false);
                    });
                }
                else if (paint.used(carProperty.carId))
                {
                    useButton.gameObject.SetActive(false);
                    useButton.onClick.RemoveAllListeners();
                }
            });

            // The label is the localized key, the 1-based index and the price. With i = 0 and
            // price 12500, the text after the key is " 1 (12,500$)" under a culture that groups
            // with commas, since "#,##0" uses the current culture's separator.
            Title.text = LanguageManager.instance.GetKeyValue("PAINT", TextTransform.Capitalize) + " " + (i + 1) + " (" + paint.price.ToString("#,##0") + "$)";

            // GetPaint(null) gives the car's current paint. The matching row is clicked during the
            // build, after its listener exists, so the preview and the buy or use button start out
            // matching that paint.
            if (carProperty.GetPaint(null).Equals(paint))
            {
                itemInstance.onClick.Invoke();
            }
        }
        // false hides the stats panel because paint changes no shown stat.
        GeneralClickEvent(false);
    }
    #endregion

    #region EngineClickEvent
    /// <summary>
    /// Same flow as PaintClickEvent over engineList. It does not change transparency, uses each
    /// engine's own image as the icon, and shows the stats panel.
    /// </summary>
    public void EngineClickEvent()
    {
        scrollViewContentClear();
        CarProperties carProperty = GarageManager.instance.activeCarProperties;

        for (int i = 0; i < carProperty.engineList.Count; i++)
        {
            Button itemInstance = Instantiate(ScrollViewItem, modificationListContent).GetComponent<Button>();

            GameObject Correct = itemInstance.transform.Find("Correct").gameObject;
            Image Icon = itemInstance.transform.Find("Icon").GetComponent<Image>();
            Image IconBg = itemInstance.transform.Find("IconBg").GetComponent<Image>();
            Text Title = itemInstance.transform.Find("Title").GetComponent<Text>();

            Engine engine = carProperty.engineList[i];

            Icon.sprite = engine.image;
            if (engine.purchased)
            {
                IconBg.sprite = MenuUI.instance.BlueButton;
            }
            else
            {
                IconBg.sprite = MenuUI.instance.RedButton;
            }
            Correct.SetActive(engine.used(carProperty.carId));
            itemInstance.onClick.AddListener(delegate
            {
                carProperty.SelectEngine(engine);
                // Stats are refreshed right after the preview, so the panel shows the clicked
                // engine's values even before it is bought.
                CarFeaturesManager.instance.setValues(carProperty);

                buyButton.gameObject.SetActive(false);
                buyButton.onClick.RemoveAllListeners();
                useButton.gameObject.SetActive(false);
                useButton.onClick.RemoveAllListeners();

                if (!engine.purchased)
                {
                    buyButton.gameObject.SetActive(true);
                    buyButton.onClick.AddListener(delegate
                    {
                        PurchaseResult vr = engine.Buy();
                        // Passing this handler means a successful buy rebuilds the engine list,
                        // not another category.
                        BuyProperty(vr, EngineClickEvent);
                        if (vr.Equals(PurchaseResult.PurchaseSuccessful))
                        {
                            itemInstance.onClick.Invoke();
                            useButton.onClick.Invoke();
                        }
                    });
                }
                else if (!engine.used(carProperty.carId))
                {
                    useButton.gameObject.SetActive(true);
                    useButton.onClick.AddListener(delegate
                    {
                        carProperty.UseEngine(engine);

                        EngineClickEvent();

                        useButton.gameObject.SetActive(false);
                    });
                }
                else if (engine.used(carProperty.carId))
                {
                    useButton.gameObject.SetActive(false);
                    useButton.onClick.RemoveAllListeners();
                }
            });

            Title.text = LanguageManager.instance.GetKeyValue("ENGINE", TextTransform.Capitalize) + " " + (i + 1) + " (" + engine.price.ToString("#,##0") + "$)";

            if (carProperty.GetEngine(null).Equals(engine))
            {
                itemInstance.onClick.Invoke();
            }
        }
        // Default true keeps the stats panel visible for engines.
        GeneralClickEvent();
    }
    #endregion

    #region RimClickEvent
    /// <summary>
    /// Same flow as PaintClickEvent over rimList, using each rim's image as the icon. Transparency
    /// is 0 and the stats panel is hidden.
    /// </summary>
    public void RimClickEvent()
    {
        MenuUI.instance.setTransparancy(0);
        scrollViewContentClear();
        CarProperties carProperty = GarageManager.instance.activeCarProperties;

        for (int i = 0; i < carProperty.rimList.Count; i++)
        {
            Button itemInstance = Instantiate(ScrollViewItem, modificationListContent).GetComponent<Button>();

            GameObject Correct = itemInstance.transform.Find("Correct").gameObject;
            Image Icon = itemInstance.transform.Find("Icon").GetComponent<Image>();
            Image IconBg = itemInstance.transform.Find("IconBg").GetComponent<Image>();
            Text Title = itemInstance.transform.Find("Title").GetComponent<Text>();

            Rim rim = carProperty.rimList[i];

            Icon.sprite = rim.image;
            if (rim.purchased)
            {
                IconBg.sprite = MenuUI.instance.BlueButton;
            }
            else
            {
                IconBg.sprite = MenuUI.instance.RedButton;
            }
            Correct.SetActive(rim.used(carProperty.carId));
            itemInstance.onClick.AddListener(delegate
            {
                carProperty.SelectRim(rim);

                buyButton.gameObject.SetActive(false);
                buyButton.onClick.RemoveAllListeners();
                useButton.gameObject.SetActive(false);
                useButton.onClick.RemoveAllListeners();

                if (!rim.purchased)
                {
                    buyButton.gameObject.SetActive(true);
                    buyButton.onClick.AddListener(delegate
                    {
                        PurchaseResult vr = rim.Buy();
                        // Success rebuilds the rim list, then the re-click and Use invocation
                        // below equip the rim.
                        BuyProperty(vr, RimClickEvent);
                        if (vr.Equals(PurchaseResult.PurchaseSuccessful))
                        {
                            itemInstance.onClick.Invoke();
                            useButton.onClick.Invoke();
                        }
                    });
                }
                else if (!rim.used(carProperty.carId))
                {
                    useButton.gameObject.SetActive(true);
                    useButton.onClick.AddListener(delegate
                    {
                        carProperty.UseRim(rim);

                        RimClickEvent();

                        useButton.gameObject.SetActive(false);
                    });
                }
                else if (rim.used(carProperty.carId))
                {
                    useButton.gameObject.SetActive(false);
                    useButton.onClick.RemoveAllListeners();
                }
            });

            Title.text = LanguageManager.instance.GetKeyValue("RIM", TextTransform.Capitalize) + " " + (i + 1) + " (" + rim.price.ToString("#,##0") + "$)";

            // Preselects the car's current rim when the list opens.
            if (carProperty.GetRim(null).Equals(rim))
            {
                itemInstance.onClick.Invoke();
            }
        }
        GeneralClickEvent(false);
    }
    #endregion

    #region BrakeClickEvent
    /// <summary>
    /// Same flow as EngineClickEvent over brakeList. Each row click also refreshes the stats panel.
    /// </summary>
    public void BrakeClickEvent()
    {
        scrollViewContentClear();
        CarProperties carProperty = GarageManager.instance.activeCarProperties;

        for (int i = 0; i < carProperty.brakeList.Count; i++)
        {
            Button itemInstance = Instantiate(ScrollViewItem, modificationListContent).GetComponent<Button>();

            GameObject Correct = itemInstance.transform.Find("Correct").gameObject;
            Image Icon = itemInstance.transform.Find("Icon").GetComponent<Image>();
            Image IconBg = itemInstance.transform.Find("IconBg").GetComponent<Image>();
            Text Title = itemInstance.transform.Find("Title").GetComponent<Text>();

            Brake brake = carProperty.brakeList[i];

            Icon.sprite = brake.image;
            if (brake.purchased)
            {
                IconBg.sprite = MenuUI.instance.BlueButton;
            }
            else
            {
                IconBg.sprite = MenuUI.instance.RedButton;
            }
            Correct.SetActive(brake.used(carProperty.carId));
            itemInstance.onClick.AddListener(delegate
            {
                carProperty.SelectBrake(brake);
                // Brakes affect shown stats, so they are refreshed on every preview.
                CarFeaturesManager.instance.setValues(carProperty);

                buyButton.gameObject.SetActive(false);
                buyButton.onClick.RemoveAllListeners();
                useButton.gameObject.SetActive(false);
                useButton.onClick.RemoveAllListeners();

                if (!brake.purchased)
                {
                    buyButton.gameObject.SetActive(true);
                    buyButton.onClick.AddListener(delegate
                    {
                        PurchaseResult vr = brake.Buy();
                        BuyProperty(vr, BrakeClickEvent);
                        if (vr.Equals(PurchaseResult.PurchaseSuccessful))
                        {
                            itemInstance.onClick.Invoke();
                            useButton.onClick.Invoke();
                        }
                    });
                }
                else if (!brake.used(carProperty.carId))
                {
                    useButton.gameObject.SetActive(true);
                    useButton.onClick.AddListener(delegate
                    {
                        carProperty.UseBrake(brake);

                        BrakeClickEvent();

                        useButton.gameObject.SetActive(false);
                    });
                }
                else if (brake.used(carProperty.carId))
                {
                    useButton.gameObject.SetActive(false);
                    useButton.onClick.RemoveAllListeners();
                }
            });

            Title.text = LanguageManager.instance.GetKeyValue("BRAKE", TextTransform.Capitalize) + " " + (i + 1) + " (" + brake.price.ToString("#,##0") + "$)";
            
            // The current brake's row is clicked during the build, which also runs setValues for
            // it.
            if (carProperty.GetBrake(null).Equals(brake))
            {
                itemInstance.onClick.Invoke();
            }
        }
        // Stats panel stays visible for brakes.
        GeneralClickEvent();
    }
    #endregion

    #region SpoilerClickEvent
    /// <summary>
    /// Same flow as PaintClickEvent over spoilerList, using each spoiler's image. Transparency is 0
    /// and the stats panel is hidden.
    /// </summary>
    public void SpoilerClickEvent()
    {
        MenuUI.instance.setTransparancy(0);
        scrollViewContentClear();
        CarProperties carProperty = GarageManager.instance.activeCarProperties;

        for (int i = 0; i < carProperty.spoilerList.Count; i++)
        {
            Button itemInstance = Instantiate(ScrollViewItem, modificationListContent).GetComponent<Button>();

            GameObject Correct = itemInstance.transform.Find("Correct").gameObject;
            Image Icon = itemInstance.transform.Find("Icon").GetComponent<Image>();
            Image IconBg = itemInstance.transform.Find("IconBg").GetComponent<Image>();
            Text Title = itemInstance.transform.Find("Title").GetComponent<Text>();

            Spoiler spoiler = carProperty.spoilerList[i];

            Icon.sprite = spoiler.image;
            if (spoiler.purchased)
            {
                IconBg.sprite = MenuUI.instance.BlueButton;
            }
            else
            {
                IconBg.sprite = MenuUI.instance.RedButton;
            }
            Correct.SetActive(spoiler.used(carProperty.carId));
            itemInstance.onClick.AddListener(delegate
            {
                carProperty.SelectSpoiler(spoiler);

                buyButton.gameObject.SetActive(false);
                buyButton.onClick.RemoveAllListeners();
                useButton.gameObject.SetActive(false);
                useButton.onClick.RemoveAllListeners();

                if (!spoiler.purchased)
                {
                    buyButton.gameObject.SetActive(true);
                    buyButton.onClick.AddListener(delegate
                    {
                        PurchaseResult vr = spoiler.Buy();
                        // Success rebuilds the spoiler list before the equip step below.
                        BuyProperty(vr, SpoilerClickEvent);
                        if (vr.Equals(PurchaseResult.PurchaseSuccessful))
                        {
                            itemInstance.onClick.Invoke();
                            useButton.onClick.Invoke();
                        }
                    });
                }
                else if (!spoiler.used(carProperty.carId))
                {
                    useButton.gameObject.SetActive(true);
                    useButton.onClick.AddListener(delegate
                    {
                        carProperty.UseSpoiler(spoiler);

                        SpoilerClickEvent();

                        useButton.gameObject.SetActive(false);
                    });
                }
                else if (spoiler.used(carProperty.carId))
                {
                    useButton.gameObject.SetActive(false);
                    useButton.onClick.RemoveAllListeners();
                }
            });

            Title.text = LanguageManager.instance.GetKeyValue("SPOILER", TextTransform.Capitalize) + " " + (i + 1) + " (" + spoiler.price.ToString("#,##0") + "$)";

            if (carProperty.GetSpoiler(null).Equals(spoiler))
            {
                itemInstance.onClick.Invoke();
            }
        }
        // false because spoilers change no shown stat.
        GeneralClickEvent(false);
    }
    #endregion

    #region HandlingClickEvent
    /// <summary>
    /// Same flow as EngineClickEvent over handlingList. The stats panel is shown and refreshed on
    /// each preview.
    /// </summary>
    public void HandlingClickEvent()
    {
        scrollViewContentClear();
        CarProperties carProperty = GarageManager.instance.activeCarProperties;

        for (int i = 0; i < carProperty.handlingList.Count; i++)
        {
            Button itemInstance = Instantiate(ScrollViewItem, modificationListContent).GetComponent<Button>();

            GameObject Correct = itemInstance.transform.Find("Correct").gameObject;
            Image Icon = itemInstance.transform.Find("Icon").GetComponent<Image>();
            Image IconBg = itemInstance.transform.Find("IconBg").GetComponent<Image>();
            Text Title = itemInstance.transform.Find("Title").GetComponent<Text>();

            Handling handling = carProperty.handlingList[i];

            Icon.sprite = handling.image;
            if (handling.purchased)
            {
                IconBg.sprite = MenuUI.instance.BlueButton;
            }
            else
            {
                IconBg.sprite = MenuUI.instance.RedButton;
            }
            Correct.SetActive(handling.used(carProperty.carId));
            itemInstance.onClick.AddListener(delegate
            {
                carProperty.SelectHandling(handling);
                // Refreshes stats from the previewed handling part.
                CarFeaturesManager.instance.setValues(carProperty);

                buyButton.gameObject.SetActive(false);
                buyButton.onClick.RemoveAllListeners();
                useButton.gameObject.SetActive(false);
                useButton.onClick.RemoveAllListeners();

                if (!handling.purchased)
                {
                    buyButton.gameObject.SetActive(true);
                    buyButton.onClick.AddListener(delegate
                    {
                        PurchaseResult vr = handling.Buy();
                        BuyProperty(vr, HandlingClickEvent);
                        if (vr.Equals(PurchaseResult.PurchaseSuccessful))
                        {
                            itemInstance.onClick.Invoke();
                            useButton.onClick.Invoke();
                        }
                    });
                }
                else if (!handling.used(carProperty.carId))
                {
                    useButton.gameObject.SetActive(true);
                    useButton.onClick.AddListener(delegate
                    {
                        carProperty.UseHandling(handling);

                        HandlingClickEvent();

                        useButton.gameObject.SetActive(false);
                    });
                }
                else if (handling.used(carProperty.carId))
                {
                    useButton.gameObject.SetActive(false);
                    useButton.onClick.RemoveAllListeners();
                }
            });

            Title.text = LanguageManager.instance.GetKeyValue("HANDLING", TextTransform.Capitalize) + " " + (i + 1) + " (" + handling.price.ToString("#,##0") + "$)";

            if (carProperty.GetHandling(null).Equals(handling))
            {
                itemInstance.onClick.Invoke();
            }
        }
        // Stats panel stays visible for handling.
        GeneralClickEvent();
    }
    #endregion

    #region RoofClickEvent
    /// <summary>
    /// Same flow as PaintClickEvent over roofList, using each roof's image. Transparency is 0 and
    /// the stats panel is hidden.
    /// </summary>
    public void RoofClickEvent()
    {
        MenuUI.instance.setTransparancy(0);
        scrollViewContentClear();
        CarProperties carProperty = GarageManager.instance.activeCarProperties;

        for (int i = 0; i < carProperty.roofList.Count; i++)
        {
            Button itemInstance = Instantiate(ScrollViewItem, modificationListContent).GetComponent<Button>();

            GameObject Correct = itemInstance.transform.Find("Correct").gameObject;
            Image Icon = itemInstance.transform.Find("Icon").GetComponent<Image>();
            Image IconBg = itemInstance.transform.Find("IconBg").GetComponent<Image>();
            Text Title = itemInstance.transform.Find("Title").GetComponent<Text>();

            Roof roof = carProperty.roofList[i];

            Icon.sprite = roof.image;
            if (roof.purchased)
            {
                IconBg.sprite = MenuUI.instance.BlueButton;
            }
            else
            {
                IconBg.sprite = MenuUI.instance.RedButton;
            }
            Correct.SetActive(roof.used(carProperty.carId));
            itemInstance.onClick.AddListener(delegate
            {
                carProperty.SelectRoof(roof);

                buyButton.gameObject.SetActive(false);
                buyButton.onClick.RemoveAllListeners();
                useButton.gameObject.SetActive(false);
                useButton.onClick.RemoveAllListeners();

                if (!roof.purchased)
                {
                    buyButton.gameObject.SetActive(true);
                    buyButton.onClick.AddListener(delegate
                    {
                        PurchaseResult vr = roof.Buy();
                        // Success rebuilds the roof list, then the row is re-clicked and equipped.
                        BuyProperty(vr, RoofClickEvent);
                        if (vr.Equals(PurchaseResult.PurchaseSuccessful))
                        {
                            itemInstance.onClick.Invoke();
                            useButton.onClick.Invoke();
                        }
                    });
                }
                else if (!roof.used(carProperty.carId))
                {
                    useButton.gameObject.SetActive(true);
                    useButton.onClick.AddListener(delegate
                    {
                        carProperty.UseRoof(roof);

                        RoofClickEvent();

                        useButton.gameObject.SetActive(false);
                    });
                }
                else if (roof.used(carProperty.carId))
                {
                    useButton.gameObject.SetActive(false);
                    useButton.onClick.RemoveAllListeners();
                }
            });

            Title.text = LanguageManager.instance.GetKeyValue("ROOF", TextTransform.Capitalize) + " " + (i + 1) + " (" + roof.price.ToString("#,##0") + "$)";

            if (carProperty.GetRoof(null).Equals(roof))
            {
                itemInstance.onClick.Invoke();
            }
        }
        // false because roofs change no shown stat.
        GeneralClickEvent(false);
    }
    #endregion

    #region SuspensionClickEvent
    /// <summary>
    /// Same flow as PaintClickEvent over suspensionList, but with transparency 0.5. Each row click
    /// also toggles AirSuspension by the part's air flag.
    /// </summary>
    public void SuspensionClickEvent()
    {
        MenuUI.instance.setTransparancy(0.5f);
        scrollViewContentClear();
        CarProperties carProperty = GarageManager.instance.activeCarProperties;

        for (int i = 0; i < carProperty.suspensionList.Count; i++)
        {
            Button itemInstance = Instantiate(ScrollViewItem, modificationListContent).GetComponent<Button>();

            GameObject Correct = itemInstance.transform.Find("Correct").gameObject;
            Image Icon = itemInstance.transform.Find("Icon").GetComponent<Image>();
            Image IconBg = itemInstance.transform.Find("IconBg").GetComponent<Image>();
            Text Title = itemInstance.transform.Find("Title").GetComponent<Text>();

            Suspension suspension = carProperty.suspensionList[i];

            Icon.sprite = suspension.image;
            if (suspension.purchased)
            {
                IconBg.sprite = MenuUI.instance.BlueButton;
            }
            else
            {
                IconBg.sprite = MenuUI.instance.RedButton;
            }
            Correct.SetActive(suspension.used(carProperty.carId));
            itemInstance.onClick.AddListener(delegate
            {
                carProperty.SelectSuspension(suspension);

                // Set on every row click, including the automatic click during the build. It
                // follows the latest clicked suspension.
                AirSuspension.SetActive(suspension.air);

                buyButton.gameObject.SetActive(false);
                buyButton.onClick.RemoveAllListeners();
                useButton.gameObject.SetActive(false);
                useButton.onClick.RemoveAllListeners();

                if (!suspension.purchased)
                {
                    buyButton.gameObject.SetActive(true);
                    buyButton.onClick.AddListener(delegate
                    {
                        PurchaseResult vr = suspension.Buy();
                        BuyProperty(vr, SuspensionClickEvent);
                        if (vr.Equals(PurchaseResult.PurchaseSuccessful))
                        {
                            itemInstance.onClick.Invoke();
                            useButton.onClick.Invoke();
                        }
                    });
                }
                else if (!suspension.used(carProperty.carId))
                {
                    useButton.gameObject.SetActive(true);
                    useButton.onClick.AddListener(delegate
                    {
                        carProperty.UseSuspension(suspension);

                        SuspensionClickEvent();

                        useButton.gameObject.SetActive(false);
                    });
                }
                else if (suspension.used(carProperty.carId))
                {
                    useButton.gameObject.SetActive(false);
                    useButton.onClick.RemoveAllListeners();
                }
            });

            Title.text = LanguageManager.instance.GetKeyValue("SUSPENSION", TextTransform.Capitalize) + " " + (i + 1) + " (" + suspension.price.ToString("#,##0") + "$)";

            if (carProperty.GetSuspension(null).Equals(suspension))
            {
                itemInstance.onClick.Invoke();
            }
        }
        // Stats panel hidden for suspension.
        GeneralClickEvent(false);
    }
    #endregion

    /// <summary>
    /// Success runs action, the caller's own category handler, so the list is rebuilt before the
    /// caller re-clicks and equips. DeficientMoney opens a dialog. Any other result does nothing
    /// here.
    /// </summary>
    public void BuyProperty(PurchaseResult result, System.Action action)
    {
        if(result.Equals(PurchaseResult.PurchaseSuccessful))
        {
            action();
        }
        else if (result.Equals(PurchaseResult.DeficientMoney))
        {
            // Yes/No dialog titled with the WARNING key plus "!" and a localized question about
            // missing money.
            DialogPanel.instance.Show(LanguageManager.instance.GetKeyValue("WARNING", TextTransform.UpperCase) + "!", LanguageManager.instance.GetKeyValue("DEFICIENT_MONEY_QUESTION", TextTransform.Default),
                LanguageManager.instance.GetKeyValue("YES", TextTransform.UpperCase), LanguageManager.instance.GetKeyValue("NO", TextTransform.UpperCase), delegate
                {
                    // Yes presses back three times. Started from the list, the first press returns
                    // to the modification panel and the second runs BackClickEvent. The third runs
                    // GarageManager.BackButtonBaseEvent, which BackClickEvent bound. The shop
                    // button is then clicked. The No callback is empty.
                    MenuUI.instance.backButton.onClick.Invoke();
                    MenuUI.instance.backButton.onClick.Invoke();
                    MenuUI.instance.backButton.onClick.Invoke();
                    MenuUI.instance.shopButton.onClick.Invoke();
                }, delegate
                {
                
                });
        }
    }

    /// <summary>
    /// Second step of the back chain: hides the modification panel and list, shows the car change
    /// panel, and moves the stats panel to y 175.
    /// </summary>
    public void BackClickEvent()
    {
        MenuUI.instance.modificationPanel.SetActive(false);
        MenuUI.instance.modificationListScrollView.SetActive(false);
        MenuUI.instance.carFeaturesPanel.GetComponent<RectTransform>().anchoredPosition = Vector2.up * 175;
        MenuUI.instance.carChangePanel.SetActive(true);
        MenuUI.instance.backButton.onClick.RemoveAllListeners();
        // From here the back button belongs to GarageManager, ending this class's chain.
        MenuUI.instance.backButton.onClick.AddListener(GarageManager.instance.BackButtonBaseEvent);
    }

    /// <summary>
    /// Coroutine that waits time seconds of scaled game time before calling function. It only runs
    /// when started with StartCoroutine on an active object.
    /// </summary>
    IEnumerator ProcessStart(ProcessFunction function, float time)
    {
        yield return new WaitForSeconds(time);
        function();
    }
}
