/*
 * Shows a wizard for blocking or reporting a member, driven by a small tree of Element nodes. The
 * constructor builds the fixed header, error label and body, picks one of two reason trees, links
 * parent and back pointers with AssignParents, then calls Render. Render redraws the body for the
 * current node: a List becomes a radio group with a next button, and an Explanation becomes a text
 * field with a submit button. Choosing a reason either renders the next node or calls the local
 * Block function. Block then calls the account or message model and closes the popup.
 */
using Common.Models.Locale;
using Common.Models.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Common.Models.Views.Popup
{
    /// <summary>
    /// Node of the reason tree: Children holds the options of a List, Next is the step shown after
    /// this node is chosen, and Parent and Previous are filled in later by AssignParents rather
    /// than in the initializers.
    /// </summary>
    public class Element
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public ElementType Type { get; set; }
        public List<Element> Children { get; set; }
        public Element Next { get; set; }
        public Element Parent { get; set; }
        public Element Previous { get; set; }
        /// <summary>
        /// Survives re-rendering, so going back to a list shows the reason picked earlier as
        /// checked.
        /// </summary>
        public bool IsSelected { get; set; }

        public Element()
        {
            Children = new List<Element>();
        }
    }

    public class BlockMemberPopup : BasePopup
    {
        #region Elements
        protected Label Title { get; set; }
        protected StackLayout Header { get; set; }
        protected StackLayout Body { get; set; }
        protected Label Error { get; set; }
        #endregion

        #region Block reasons
        /// <summary>
        /// Tree used when the member is already blocked or the popup type is neither Block nor
        /// RateAndBlock; two of its reasons go through an Explanation step before the action.
        /// </summary>
        private readonly Element _reportReasons = new Element
        {
            Title = Translation.T("Pranešimo priežastis"),
            Type = ElementType.List,
            Children = new List<Element>
            {
                new Element
                {
                    Id = 601,
                    Title = Translation.T("Netikra anketa, apgavikas, spam"),
                    Type = ElementType.Radio,
                    Next = new Element
                    {
                        Type = ElementType.Explanation,
                        Next = new Element
                        {
                            Type = ElementType.Action,
                            Title = Translation.T("Pranešti")
                        }
                    }
                },
                new Element
                {
                    Id = 602,
                    Title = Translation.T("Netinkamas anketos turinys"),
                    Type = ElementType.Radio,
                    Next = new Element
                    {
                        Type = ElementType.Explanation,
                        Next = new Element
                        {
                            Type = ElementType.Action,
                            Title = Translation.T("Pranešti")
                        }
                    }
                },
                new Element
                {
                    Id = 4,
                    Title = Translation.T("Blokuoti nepranešant"),
                    Type = ElementType.Radio,
                    Next = new Element
                    {
                        Type = ElementType.Action,
                        Title = Translation.T("Blokuoti")
                    }
                }
            }
        };

        /// <summary>
        /// Tree used for Block and RateAndBlock when the member is not yet blocked; every reason
        /// leads straight to an Action, so no explanation text is collected.
        /// </summary>
        private readonly Element _blockReasons = new Element
        {
            Title = Translation.T("Blokavimo priežastis"),
            Type = ElementType.List,
            Children = new List<Element>
            {
                new Element
                {
                    Id = 7,
                    Title = Translation.T("Dėl asmeninių priežasčių"),
                    Type = ElementType.Radio,
                    Next = new Element
                    {
                        Type = ElementType.Action,
                        Title = Translation.T("Blokuoti")
                    }
                },
                new Element
                {
                    Id = 1,
                    Title = Translation.T("Sekso pasiūlymas"),
                    Type = ElementType.Radio,
                    Next = new Element
                    {
                        Type = ElementType.Action,
                        Title = Translation.T("Blokuoti")
                    }
                },

                //Reports
                new Element
                {
                    Id = 601,
                    Title = Translation.T("Netikra anketa, apgavikas, spam"),
                    Type = ElementType.Radio,
                    Next = new Element
                    {
                        Type = ElementType.Action,
                        Title = Translation.T("Blokuoti")
                    }
                },
                new Element
                {
                    Id = 2,
                    Title = Translation.T("Įžeidinėjimai, netinkamas anketos turinys"),
                    Type = ElementType.Radio,
                    Next = new Element
                    {
                        Type = ElementType.Action,
                        Title = Translation.T("Blokuoti")
                    }
                },
                new Element
                {
                    Id = 4,
                    Title = Translation.T("Kita"),
                    Type = ElementType.Radio,
                    Next = new Element
                    {
                        Type = ElementType.Action,
                        Title = Translation.T("Blokuoti")
                    }
                }
            }
        };
        #endregion

        public BlockMemberPopup(INavigation navigation, BlockMemberPopupType type, long id, long threadId = 0, bool isBlocked = false, bool isAnswered = false, OnBlock onBlock = null)
            : base(navigation)
        {
            // Must run before Render, which writes to Title, Body and Error.
            CreateElements();

            async void Block(int value, string explanation)
            {
                // Values strictly between 100 and 200 take the message-thread path; every other
                // value is treated as a block reason. For example, 601 falls into the else branch.
                if (value > 100 && value < 200)
                {
                    // Handle don't want to communicate
                    var reason = (DontWantToCommunicateType)Enum.ToObject(typeof(DontWantToCommunicateType), value);
                    var currentDontWantToCommunicateId = await MessageModel.DontWantToCommunicate(threadId, reason);
                    // A null result leaves the popup open and skips onBlock.
                    if (currentDontWantToCommunicateId == null)
                    {
                        return;
                    }

                    onBlock?.Invoke(currentDontWantToCommunicateId.Value);
                }
                else
                {
                    var reason = (BLockReason)Enum.ToObject(typeof(BLockReason), value);

                    // When the member is already blocked, the report tree was chosen below, so the
                    // selection is sent as a report instead of a toggle.
                    if (isBlocked)
                    {
                        await AccountModel.Report(id, reason, explanation);
                    }
                    else
                    {
                        await AccountModel.ToggleBlock(id, reason, explanation);
                    }

                    // No current dont want to communicate.
                    onBlock?.Invoke(0);
                }

                // Reached from both branches. Traced example: type Block, not blocked, reason 7
                // leads to ToggleBlock(id, 7, null), then onBlock(0), then this close.
                await CloseAsync(navigation);
            }

            if (type == BlockMemberPopupType.RateAndBlock)
            {
                // The trees are instance fields, so this retitles the list only for this popup.
                _blockReasons.Title = Translation.T("Ar norėtum užblokuoti šį narį?");
            }

            var root = ((type == BlockMemberPopupType.Block || type == BlockMemberPopupType.RateAndBlock) && isBlocked == false)
                ? _blockReasons
                : _reportReasons;

            // Must run before Render, which relies on Previous for the back button, the
            // explanation title and the explanation submit.
            AssignParents(root);
            Render(root, Block);
        }

        public void CreateElements()
        {
            Title = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = 23,
                TextColor = StyleKit.ContentTextColor
            };

            Header = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Children = { Title }
            };

            Error = new Label
            {
                Text = Translation.T("Pasirink priežastį"),
                TextColor = StyleKit.DangerBackgroundColor,
                IsVisible = false,
                Margin = new Thickness(0, 0, 0, 10)
            };

            Body = new StackLayout();

            VerticalOptions = LayoutOptions.Center;

            var content = new StackLayout
            {
                Children = { Header, Error, Body },
            };

            AddContent(content);
        }

        /// <summary>
        /// Walks the whole tree, setting each child's Parent, then gives each Next node the
        /// Previous of its owner's Parent. Traced for report reason 601: the reason's Parent is the
        /// root list; its Explanation gets Previous = root list; that Explanation has no Parent, so
        /// the final Action gets a null Previous.
        /// </summary>
        private void AssignParents(Element element)
        {
            element.Children.ForEach(e =>
            {
                e.Parent = element;
                AssignParents(e);
            });

            if (element.Next != null)
            {
                // Back from a step therefore returns to the list containing the chosen reason, not
                // to the reason itself.
                element.Next.Previous = element.Parent;
                AssignParents(element.Next);
            }
        }

        /// <summary>
        /// Rebuilds the body for a single node; Title and Body are reused across calls while the
        /// buttons and radio group are recreated each time.
        /// </summary>
        private void Render(Element root, Action<int, string> block)
        {
            // Clears any leftover error from the previous step.
            Error.IsVisible = false;
            Title.Text = root.Title;

            if (Body.Children.Any())
            {
                Body.Children.Clear();
            }

            var actions = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };

            var backButton = AppButton.Default(Translation.T("Atgal"), (s, a) =>
            {
                Render(root.Previous, block);
            });

            // Root lists have no Previous, so the first screen shows no back button.
            if (root.Previous != null)
            {
                actions.Children.Add(backButton);
            }

            if (root.Type == ElementType.List)
            {
                var list = new RadioGroup();

                foreach (var reason in root.Children.Where(x => x.Type == ElementType.Radio))
                {
                    // Only Radio children are offered; the saved IsSelected restores the earlier
                    // choice after going back.
                    list.Add(reason.Id, reason.Title, reason.IsSelected);
                }

                Body.Children.Add(list);

                // Root lists have no Next in either tree, so the first caption is the default
                // block caption until a radio is picked.
                var nextButton = AppButton.Primary(
                    root.Next != null ? root.Next.Title : Translation.T("Blokuoti"),
                    (s, a) =>
                        {
                            // Current selected reason
                            var current = root.Children.FirstOrDefault(x => x.Id == list.SelectedValue);
                            // Nothing matches SelectedValue when no radio is picked; the error
                            // label is shown and the wizard stays on this step. If Ids were
                            // duplicated in a list, FirstOrDefault would always resolve to the
                            // first one.
                            if (current == null)
                            {
                                Error.IsVisible = true;
                                return;
                            }

                            // A reason without a Next step does nothing when pressed.
                            if (current.Next == null)
                            {
                                return;
                            }

                            // Set default selection to false
                            root.Children.Where(x => x.Type == ElementType.Radio)
                                .ToList()
                                .ForEach(x => x.IsSelected = false);

                            // Set selected
                            current.IsSelected = true;

                            // Render explanation or block directly
                            if (current.Next.Type == ElementType.List || current.Next.Type == ElementType.Explanation)
                            {
                                // The selection is stored before this call, so an Explanation step
                                // can find the chosen reason through its Previous list.
                                Render(current.Next, block);
                            }
                            else if (current.Next.Type == ElementType.Action)
                            {
                                // A direct action sends no explanation text.
                                block(current.Id, null);
                            }
                        });

                actions.Children.Add(nextButton);

                // Updates only the button caption; the next step is chosen when the button is
                // pressed.
                list.ItemSelected += (s, a) =>
                {
                    ExtendedMainThread.BeginInvokeOnMainThread(() =>
                    {
                        // Current selected reason
                        var current = root.Children.FirstOrDefault(x => x.Id == list.SelectedValue);
                        if (current == null)
                        {
                            return;
                        }

                        // Uses the Action's own title when the choice leads straight to an action,
                        // otherwise a generic continue caption, because an explanation step
                        // follows.
                        if (current.Next != null && current.Next.Type == ElementType.Action && current.Next != null && !string.IsNullOrEmpty(current.Next.Title))
                        {
                            nextButton.Text = current.Next.Title;
                        }
                        else
                        {
                            nextButton.Text = Translation.T("Toliau");
                        }
                    });
                };
            }

            if (root.Type == ElementType.Explanation)
            {
                // Shows the parent list's title, since Explanation nodes have no title of their
                // own.
                Title.Text = root.Previous?.Title;

                var input = new Entry
                {
                    Style = StyleKit.ContentEntryStyle(),
                };

                Body.Children.Add(new Label
                {
                    Text = Translation.T("Gali trumpai patikslinti, įrašęs papildomą informaciją į žemiau esantį laukelį."),
                    FontSize = 15,
                    TextColor = StyleKit.ContentTextColor,
                });
                Body.Children.Add(input);

                var toNext = AppButton.Primary(
                    root.Next != null && !string.IsNullOrEmpty(root.Next.Title) ? root.Next.Title : Translation.T("Toliau"),
                    (s, a) =>
                    {
                        // Requires Previous to be set, which AssignParents ensures for
                        // explanations reached from a list.
                        if (root.Previous.Type != ElementType.List)
                        {
                            return;
                        }
                        // Relies on the IsSelected flag set by the list's next button, not on the
                        // radio group, which is no longer on screen.
                        var current = root.Previous.Children.FirstOrDefault(x => x.IsSelected);
                        if (current == null)
                        {
                            return;
                        }

                        // The entered text is passed as the explanation; it may be empty.
                        block(current.Id, input.Text);
                    });

                actions.Children.Add(toNext);
            }

            Body.Children.Add(actions);
        }
        /// <summary>
        /// Receives the id returned from the message-thread path, or 0 after a block or report.
        /// </summary>
        public delegate void OnBlock(int nextThreadId);
    }
}
