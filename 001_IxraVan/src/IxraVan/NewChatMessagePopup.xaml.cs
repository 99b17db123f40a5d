/*
 * Shows one chat message in a borderless, topmost pop-up: setting the DataContext to a
 * ChatNotifyViewModel makes Emojify split the message into text runs and 20×20 emoji images loaded
 * from the view model's asset URL. Once the dispatcher is idle, the constructor places the window
 * at the bottom-right of the primary screen's working area. The XAML fade-in ends in
 * DisplayStoryboard_Completed, which starts a five-second Windows Forms timer; its tick starts the
 * one-second fade-out, whose completion closes the window and calls OnNotificationWindowClosed.
 * Hovering stops the timer and the fade and shows the close button, while leaving starts the fade
 * at once. A left click reports the view model's Tag through OnNotificationWindowClicked, and two
 * small bool converters sit alongside.
 */
using System.Reactive.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;

namespace IxraVan
{
    public partial class NewChatMessagePopup : Window
    {
        public delegate void NotificationWindowClicked(object sender, NewChatMessageClickedEventArgs e);
        /// <summary>
        /// Called from the left-button-up handler with the view model's Tag. It is invoked
        /// directly, so the owner has to assign it before the user can click.
        /// </summary>
        public NotificationWindowClicked OnNotificationWindowClicked { get; set; }

        /// <summary>
        /// A Windows Forms timer raises Tick on the UI thread's message loop, so the tick handler
        /// can start a WPF storyboard directly. It is set to null by Destroy, and every other use
        /// checks for null first.
        /// </summary>
        private System.Windows.Forms.Timer _fadeOutStartTimer = new System.Windows.Forms.Timer();

        //Notification window closed
        public delegate void NotificationWindowClosed(object sender, EventArgs e);
        /// <summary>
        /// Raised after the window closes, either when the fade-out finishes or when the close
        /// button is clicked. It is invoked without a check, so it must be assigned before either
        /// can happen.
        /// </summary>
        public NotificationWindowClosed OnNotificationWindowClosed { get; set; }
        /// <summary>
        /// Cleared by Destroy so that the positioning callback queued in the constructor does
        /// nothing if the window is torn down before the dispatcher becomes idle.
        /// </summary>
        bool alive = true;

        /// <summary>
        /// Tears the pop-up down from outside. It blocks the pending positioning, stops the
        /// auto-fade timer and drops it, so that later hover or fade-in completion events skip the
        /// timer, and then closes the window.
        /// </summary>
        public void Destroy()
        {
            alive = false;
            if (_fadeOutStartTimer != null)
            {
                _fadeOutStartTimer.Stop();
                _fadeOutStartTimer = null;
            }
            Close();
        }

        /// <summary>
        /// Comma-separated names that the :name: syntax may turn into an image. It is parsed once
        /// into validNamedEmoji, which every instance shares because both fields are static.
        /// </summary>
        static string validNamedEmojiNames = "+1,-1,100,109,1234,8ball,a,ab,abc,abcd,accept,aerial_tramway,airplane,alarm_clock,alien,ambulance,anchor,angel,anger,angry,anguished,ant,apple,aquarius,aries,arrow_backward,arrow_double_down,arrow_double_up,arrow_down,arrow_down_small,arrow_forward,arrow_heading_down,arrow_heading_up,arrow_left,arrow_lower_left,arrow_lower_right,arrow_right,arrow_right_hook,arrow_up,arrow_up_down,arrow_up_small,arrow_upper_left,arrow_upper_right,arrows_clockwise,arrows_counterclockwise,art,articulated_lorry,astonished,atm,b,baby,baby_bottle,baby_chick,baby_symbol,baggage_claim,balloon,ballot_box_with_check,bamboo,banana,bangbang,bank,bar_chart,barber,baseball,basketball,bath,bathtub,battery,bear,bee,beer,beers,beetle,beginner,bell,bento,bicyclist,bike,bikini,bird,birthday,black_circle,black_joker,black_nib,black_square,black_square_button,blossom,blowfish,blue_book,blue_car,blue_heart,blush,boar,boat,bomb,book,bookmark,bookmark_tabs,books,boom,boot,bouquet,bow,bowling,bowtie,boy,bread,bride_with_veil,bridge_at_night,briefcase,broken_heart,bug,bulb,bullettrain_front,bullettrain_side,bus,busstop,bust_in_silhouette,busts_in_silhouette,cactus,cake,calendar,calling,camel,camera,cancer,candy,capital_abcd,capricorn,car,card_index,carousel_horse,cat,cat2,cd,chart,chart_with_downwards_trend,chart_with_upwards_trend,checkered_flag,cherries,cherry_blossom,chestnut,chicken,children_crossing,chocolate_bar,christmas_tree,church,cinema,circus_tent,city_sunrise,city_sunset,cl,clap,clapper,clipboard,clock1,clock10,clock1030,clock11,clock1130,clock12,clock1230,clock130,clock2,clock230,clock3,clock330,clock4,clock430,clock5,clock530,clock6,clock630,clock7,clock730,clock8,clock830,clock9,clock930,closed_book,closed_lock_with_key,closed_umbrella,cloud,clubs,cn,cocktail,coffee,cold_sweat,collision,computer,confetti_ball,confounded,confused,congratulations,construction,construction_worker,convenience_store,cookie,cool,cop,copyright,corn,couple,couple_with_heart,couplekiss,cow,cow2,credit_card,crocodile,crossed_flags,crown,cry,crying_cat_face,crystal_ball,cupid,curly_loop,currency_exchange,curry,custard,customs,cyclone,dancer,dancers,dango,dart,dash,date,de,deciduous_tree,department_store,diamond_shape_with_a_dot_inside,diamonds,disappointed,disappointed_relieved,dizzy,dizzy_face,do_not_litter,dog,dog2,dollar,dolls,dolphin,donut,door,doughnut,dragon,dragon_face,dress,dromedary_camel,droplet,dvd,e-mail,ear,ear_of_rice,earth_africa,earth_americas,earth_asia,egg,eggplant,eight,eight_pointed_black_star,eight_spoked_asterisk,electric_plug,elephant,email,end,envelope,es,euro,european_castle,european_post_office,evergreen_tree,exclamation,expressionless,eyeglasses,eyes,facepunch,factory,fallen_leaf,family,fast_forward,fax,fearful,feelsgood,feet,ferris_wheel,file_folder,finnadie,fire,fire_engine,fireworks,first_quarter_moon,first_quarter_moon_with_face,fish,fish_cake,fishing_pole_and_fish,fist,five,flags,flashlight,floppy_disk,flower_playing_cards,flushed,foggy,football,fork_and_knife,fountain,four,four_leaf_clover,fr,free,fried_shrimp,fries,frog,frowning,fu,fuelpump,full_moon,full_moon_with_face,game_die,gb,gem,gemini,ghost,gift,gift_heart,girl,globe_with_meridians,goat,goberserk,godmode,golf,grapes,green_apple,green_book,green_heart,grey_exclamation,grey_question,grimacing,grin,grinning,guardsman,guitar,gun,haircut,hamburger,hammer,hamster,hand,handbag,hankey,hash,hatched_chick,hatching_chick,headphones,hear_no_evil,heart,heart_decoration,heart_eyes,heart_eyes_cat,heartbeat,heartpulse,hearts,heavy_check_mark,heavy_division_sign,heavy_dollar_sign,heavy_exclamation_mark,heavy_minus_sign,heavy_multiplication_x,heavy_plus_sign,helicopter,herb,hibiscus,high_brightness,high_heel,hocho,honey_pot,honeybee,horse,horse_racing,hospital,hotel,hotsprings,hourglass,hourglass_flowing_sand,house,house_with_garden,hurtrealbad,hushed,ice_cream,icecream,id,ideograph_advantage,imp,inbox_tray,incoming_envelope,information_desk_person,information_source,innocent,interrobang,iphone,it,izakaya_lantern,jack_o_lantern,japan,japanese_castle,japanese_goblin,japanese_ogre,jeans,joy,joy_cat,jp,key,keycap_ten,kimono,kiss,kissing,kissing_cat,kissing_closed_eyes,kissing_face,kissing_heart,kissing_smiling_eyes,koala,koko,kr,large_blue_circle,large_blue_diamond,large_orange_diamond,last_quarter_moon,last_quarter_moon_with_face,laughing,leaves,ledger,left_luggage,left_right_arrow,leftwards_arrow_with_hook,lemon,leo,leopard,libra,light_rail,link,lips,lipstick,lock,lock_with_ink_pen,lollipop,loop,loudspeaker,love_hotel,love_letter,low_brightness,m,mag,mag_right,mahjong,mailbox,mailbox_closed,mailbox_with_mail,mailbox_with_no_mail,man,man_with_gua_pi_mao,man_with_turban,mans_shoe,maple_leaf,mask,massage,meat_on_bone,mega,melon,memo,mens,metal,metro,microphone,microscope,milky_way,minibus,minidisc,mobile_phone_off,money_with_wings,moneybag,monkey,monkey_face,monorail,moon,mortar_board,mount_fuji,mountain_bicyclist,mountain_cableway,mountain_railway,mouse,mouse2,movie_camera,moyai,muscle,mushroom,musical_keyboard,musical_note,musical_score,mute,nail_care,name_badge,neckbeard,necktie,negative_squared_cross_mark,neutral_face,new,new_moon,new_moon_with_face,newspaper,ng,nine,no_bell,no_bicycles,no_entry,no_entry_sign,no_good,no_mobile_phones,no_mouth,no_pedestrians,no_smoking,non-potable_water,nose,notebook,notebook_with_decorative_cover,notes,nut_and_bolt,o,o2,ocean,octocat,octopus,oden,office,ok,ok_hand,ok_woman,older_man,older_woman,on,oncoming_automobile,oncoming_bus,oncoming_police_car,oncoming_taxi,one,open_file_folder,open_hands,open_mouth,ophiuchus,orange_book,outbox_tray,ox,page_facing_up,page_with_curl,pager,palm_tree,panda_face,paperclip,parking,part_alternation_mark,partly_sunny,passport_control,paw_prints,peach,pear,pencil,pencil2,penguin,pensive,performing_arts,persevere,person_frowning,person_with_blond_hair,person_with_pouting_face,phone,pig,pig2,pig_nose,pill,pineapple,pisces,pizza,plus1,point_down,point_left,point_right,point_up,point_up_2,police_car,poodle,poop,post_office,postal_horn,postbox,potable_water,pouch,poultry_leg,pound,pouting_cat,pray,princess,punch,purple_heart,purse,pushpin,put_litter_in_its_place,question,rabbit,rabbit2,racehorse,radio,radio_button,rage,rage1,rage2,rage3,rage4,railway_car,rainbow,raised_hand,raised_hands,raising_hand,ram,ramen,rat,recycle,red_car,red_circle,registered,relaxed,relieved,repeat,repeat_one,restroom,revolving_hearts,rewind,ribbon,rice,rice_ball,rice_cracker,rice_scene,ring,rocket,roller_coaster,rooster,rose,rotating_light,round_pushpin,rowboat,ru,rugby_football,runner,running,running_shirt_with_sash,sa,sagittarius,sailboat,sake,sandal,santa,satellite,satisfied,saxophone,school,school_satchel,scissors,scorpius,scream,scream_cat,scroll,seat,secret,see_no_evil,seedling,seven,shaved_ice,sheep,shell,ship,shipit,shirt,shit,shoe,shower,signal_strength,six,six_pointed_star,ski,skull,sleeping,sleepy,slot_machine,small_blue_diamond,small_orange_diamond,small_red_triangle,small_red_triangle_down,smile,smile_cat,smiley,smiley_cat,smiling_imp,smirk,smirk_cat,smoking,snail,snake,snowboarder,snowflake,snowman,sob,soccer,soon,sos,sound,space_invader,spades,spaghetti,sparkler,sparkles,sparkling_heart,speak_no_evil,speaker,speech_balloon,speedboat,squirrel,star,star2,stars,station,statue_of_liberty,steam_locomotive,stew,straight_ruler,strawberry,stuck_out_tongue,stuck_out_tongue_closed_eyes,stuck_out_tongue_winking_eye,sun_with_face,sunflower,sunglasses,sunny,sunrise,sunrise_over_mountains,surfer,sushi,suspect,suspension_railway,sweat,sweat_drops,sweat_smile,sweet_potato,swimmer,symbols,syringe,tada,tanabata_tree,tangerine,taurus,taxi,tea,telephone,telephone_receiver,telescope,tennis,tent,thought_balloon,three,thumbsdown,thumbsup,ticket,tiger,tiger2,tired_face,tm,toilet,tokyo_tower,tomato,tongue,top,tophat,tractor,traffic_light,train,train2,tram,triangular_flag_on_post,triangular_ruler,trident,triumph,trolleybus,trollface,trophy,tropical_drink,tropical_fish,truck,trumpet,tshirt,tulip,turtle,tv,twisted_rightwards_arrows,two,two_hearts,two_men_holding_hands,two_women_holding_hands,u5272,u5408,u55b6,u6307,u6708,u6709,u6e80,u7121,u7533,u7981,u7a7a,uk,umbrella,unamused,underage,unlock,up,us,v,vertical_traffic_light,vhs,vibration_mode,video_camera,video_game,violin,virgo,volcano,vs,walking,waning_crescent_moon,waning_gibbous_moon,warning,watch,water_buffalo,watermelon,wave,wavy_dash,waxing_crescent_moon,waxing_gibbous_moon,wc,weary,wedding,whale,whale2,wheelchair,white_check_mark,white_circle,white_flower,white_large_square,white_square,white_square_button,wind_chime,wine_glass,wink,wink2,wolf,woman,womans_clothes,womans_hat,womens,worried,wrench,x,yellow_heart,yen,yum,zap,zero,zzz";
        static string[] validNamedEmoji = null;
        void Emojify(TextBlock block, string val)
        {
            // Lazy one-time parse: after the first split the array is non-null, so the source
            // string is no longer needed and is released.
            if (validNamedEmoji == null)
            {
                validNamedEmoji = validNamedEmojiNames.Split(',');
                validNamedEmojiNames = null;
            }

            // Each key is the image name for the text its regex matches, except "named", whose
            // image name comes from the matched text itself. For example, ";-)" matches "wink",
            // and ":-(" matches "frowning".
            var patterns = new Dictionary<string, string>()
            {
                { "named", ":([a-z0-9A-Z_-]+):" },
                { "smile", ":-?\\)" },
                { "scream", ":-o" },
                { "smirk", "[:;]-?]" },
                { "smiley", "[:;]-?d" },
                { "stuck_out_tongue_closed_eyes", "x-d" },
                { "stuck_out_tongue_winking_eye", "[:;]-?p" },
                { "rage", ":-?[\\[@]" },
                { "frowning", ":-?\\(" },
                { "sob", ":['’]-?\\(|:&#x27;\\(" },
                { "kissing_heart", ":-?\\*" },
                { "wink", ";-?\\)" },
                { "pensive", ":-?\\/" },
                { "confounded", ":-?s\\/" },
                { "flushed", ":-?\\|" },
                { "relaxed", ":-?\\$" },
                { "mask", ":-x\\/" },
                { "heart", "<3|&lt;3" },
                { "broken_heart", "<\\/3|&lt;&#x2F;3" },
                { "thumbsup", ":\\+1:" },
                { "thumbsdown", ":\\-1:" }
            };
            Regex urlRegex = new Regex("(([a-z]{3,6}://)|(^|\\s))([a-zA-Z0-9\\-]+\\.)+[a-z]{2,13}[\\.\\?\\=\\&\\%\\/\\w\\-]*\\b([^@]|$)", RegexOptions.IgnoreCase);

            MatchCollection urlMatches = urlRegex.Matches(val);
            List<EmojiMatch> matches = new List<EmojiMatch>();
            // Collects candidate emoji from every pattern before rendering. Overlaps are settled
            // by first acceptance, so whichever pattern is enumerated first keeps a position.
            foreach (KeyValuePair<string, string> sp in patterns)
            {
                string patternName = sp.Key;
                Regex re = new Regex(sp.Value, RegexOptions.IgnoreCase);
                MatchCollection pmatches = re.Matches(val);
                if (pmatches.Count > 0)
                {
                    foreach (Match match in pmatches)
                    {
                        // A match is skipped when its start index falls inside any URL match.
                        if (urlMatches.Cast<Match>().Where(item => item.Index <= match.Index && item.Index + item.Length > match.Index).FirstOrDefault() == null)
                        {
                            // A match is also skipped when it overlaps a match already accepted.
                            // For example, ":-1:" is accepted by "named" as "-1", and the
                            // thumbsdown match at the same index is then dropped.
                            if (matches.Where(item => item.index < match.Index + match.Length && item.index + item.length > match.Index).FirstOrDefault() == null)
                            {
                                matches.Add(new EmojiMatch(match.Index, match.Length, patternName));
                            }
                        }
                    }
                }
            }

            // The patterns were scanned one after another, so the accepted matches are sorted into
            // text order before the message is rebuilt from left to right.
            matches = matches.OrderBy(match => match.index).ToList();

            // lastIndex marks the end of the text already emitted. Between matches it always
            // points just past the previous emoji.
            int lastIndex = 0;
            foreach (EmojiMatch entry in matches)
            {
                //add part up to emoji
                if (lastIndex < entry.index)
                {
                    // Length of the plain text gap. For "hi :smile: x", the match is at index 3,
                    // so "hi " (0..2) becomes a Run first.
                    int gapLength = entry.index - lastIndex;
                    string substr = val.Substring(lastIndex, gapLength);
                    block.Inlines.Add(new Run(substr));
                }

                //add emoji entry                    
                string text = val.Substring(entry.index, entry.length);
                string name = entry.patternName;

                bool looksGood = true;
                if (entry.patternName == "named")
                {
                    // Strips the surrounding colons, so ":smile:" becomes "smile".
                    string newName = text.Substring(1, text.Length - 2);
                    // The regex ignores case, but this lookup is case-sensitive. ":Smile:" is
                    // found by the regex, but "Smile" is not in the list, so it is shown as plain
                    // text.
                    looksGood = validNamedEmoji.Contains(newName);
                    name = newName;
                }
                if (looksGood)
                {
                    var image = new BitmapImage();
                    image.BeginInit();
                    // The asset URL is joined without a separator, so it is expected to end with
                    // one. The result must be absolute, or the Uri constructor throws.
                    string url = string.Format("{0}assets/images/emoji/{1}.png", ViewModel.AssetURL, name);
                    image.UriSource = new Uri(url, UriKind.Absolute);
                    image.EndInit();
                    // Sized to 20×20 so that an image sits roughly in line with the wrapped
                    // message text.
                    Image emojiImage = new System.Windows.Controls.Image();
                    emojiImage.Source = image;
                    emojiImage.Height = 20;
                    emojiImage.Width = 20;

                    Message.Inlines.Add(emojiImage);
                }
                else
                {
                    // A :name: that is not in the list keeps its original text, colons included.
                    block.Inlines.Add(new Run(text));
                }

                // Moves past the emoji. For ":smile:" at index 3, length 7, the next gap starts at
                // index 10.
                lastIndex = entry.index + entry.length;
            }
            // Emits whatever follows the last emoji. If there were no matches at all, this is the
            // whole message as one Run.
            if (lastIndex < val.Length)
            {
                string substr = val.Substring(lastIndex);
                block.Inlines.Add(new Run(substr));
            }
        }

        /// <summary>
        /// Null when the DataContext is not a ChatNotifyViewModel, and the members that read it do
        /// not check for null.
        /// </summary>
        ChatNotifyViewModel ViewModel { get { return this.DataContext as ChatNotifyViewModel; } }

        /// <summary>
        /// Renders the current view model's message into the Message text block through Emojify.
        /// </summary>
        private void displayMessage()
        {
            var val = ViewModel.Message;
            Emojify(this.Message, val);
        }

        /// <summary>
        /// The end of the fade-out chain: one second after the fade-out begins, the window closes
        /// and the owner is told.
        /// </summary>
        private void PopupDismissedAnimation_Completed(object sender, EventArgs e)
        {
            this.Close();
            this.OnNotificationWindowClosed(sender, e);
        }

        /// <summary>
        /// Hovering holds the pop-up open. The pending auto-fade and any running fade-out are
        /// stopped, and full opacity is restored, because stopping the storyboard alone may leave
        /// the grid partly faded.
        /// </summary>
        private void Window_MouseEnter(object sender, MouseEventArgs e)
        {
            if (_fadeOutStartTimer != null)
            {
                _fadeOutStartTimer.Stop();
            }
            FadeOutStoryboard.Stop();
            theGrid.Opacity = 1;
            this.CloseButton.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Leaving does not restart the five-second wait: the one-second fade-out begins
        /// immediately.
        /// </summary>
        private void MessageWindow_MouseLeave(object sender, MouseEventArgs e)
        {
            startFadeOutStoryboard();
            this.CloseButton.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// The fade-out resource names no target in XAML, so its single animation is pointed at
        /// theGrid before each start. The animation runs the grid's opacity from 1 to 0.
        /// </summary>
        private void startFadeOutStoryboard()
        {
            Storyboard storyboard = this.FadeOutStoryboard;
            Storyboard.SetTarget(storyboard.Children[0], this.theGrid);
            storyboard.Begin();
        }

        /// <summary>
        /// Looked up by key from the window's resources each time, so the start and stop calls act
        /// on the same storyboard instance.
        /// </summary>
        protected Storyboard FadeOutStoryboard
        {
            get
            {
                return (Storyboard)this.MessageWindow.Resources["FadeOutStoryboard"];
            }
        }

        /// <summary>
        /// Runs after the 0.5-second fade-in started by the XAML Loaded trigger. From then on the
        /// pop-up stays fully visible for 5000 ms before the fade-out starts.
        /// </summary>
        private void DisplayStoryboard_Completed(object sender, EventArgs e)
        {
            if (_fadeOutStartTimer != null)
            {
                _fadeOutStartTimer.Interval = 5000;
                _fadeOutStartTimer.Tick += (object s, EventArgs a) =>
                {
                    // The timer is stopped in its own tick, so the fade-out is started once per
                    // wait rather than every five seconds.
                    _fadeOutStartTimer.Stop();
                    this.startFadeOutStoryboard();
                };
                _fadeOutStartTimer.Start();
            }
        }

        /// <summary>
        /// Closes at once, without the fade, and reports the closing through the same callback as
        /// the fade-out path.
        /// </summary>
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
            this.OnNotificationWindowClosed(sender, e);
        }

        private void MessageWindow_Activated(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Every DataContext assignment renders the new message into the Message text block.
        /// </summary>
        private void MessageWindow_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            this.displayMessage();
        }

        /// <summary>
        /// Any left click on the window, except one handled by the close button, passes the view
        /// model's Tag to the owner so it can tell which conversation was chosen.
        /// </summary>
        private void MessageWindow_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            NewChatMessageClickedEventArgs eventArgs = new NewChatMessageClickedEventArgs()
            {
                Tag = this.ViewModel.Tag
            };
            this.OnNotificationWindowClicked(sender, eventArgs);
        }

        public NewChatMessagePopup()
        {
            this.InitializeComponent();
            // Positioning is deferred until the dispatcher is idle. By then layout has run, so
            // ActualWidth and ActualHeight reflect SizeToContent, and the window has a
            // presentation source to read the DPI transform from.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action(() =>
            {
                if (!alive) return;

                // Screen reports the working area, which excludes the taskbar, in device pixels.
                // TransformFromDevice converts it to WPF units. At 150% scaling, a working-area
                // corner of (1920, 1040) becomes (1280, 693.33).
                System.Drawing.Rectangle workingArea = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea; var transform = System.Windows.PresentationSource.FromVisual(this).CompositionTarget.TransformFromDevice;
                Point corner = transform.Transform(new Point(workingArea.Right, workingArea.Bottom));
                // Right edge 10 units in from the working area. With a 300-wide grid and the
                // corner above, Left = 1280 − 300 − 10 = 970, and the bottom edge sits flush with
                // the working area.
                this.Left = corner.X - this.ActualWidth - 10;
                this.Top = (corner.Y - this.ActualHeight);
            }));
        }
    }

    /// <summary>
    /// A logical AND for multi-bindings. It returns false as soon as any value is a bool false.
    /// Values that are not bools, such as null, are ignored, so an empty array or an array of only
    /// non-bools yields true.
    /// </summary>
    public class BooleanAndConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            foreach (object value in values)
            {
                if ((value is bool) && ((bool)value == false))
                    return false;
            }

            return true;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException("BooleanAndConverter is a OneWay converter.");
        }
    }

    /// <summary>
    /// Negates a bool. Any value that is not a bool, null included, converts to false.
    /// </summary>
    public class InverseBooleanConverter : System.Windows.Data.IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is bool)
            {
                bool val = (bool)value;
                return !val;
            }
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException("InverseBooleanConverter is a OneWay converter.");
        }

        #endregion
    }
}
