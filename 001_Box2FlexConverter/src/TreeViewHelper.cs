using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Box2FlexConverter
{
    /// <summary>
    /// Extension methods that expand or select nodes of a TreeView whose item containers may not
    /// have been generated yet.
    /// </summary>
    public static class TreeViewHelper
    {
        /// <summary>
        /// Expands all nodes in the given tree view.
        /// </summary>
        /// <param name="treeView">The tree view to expand all nodes within.</param>
        public static void ExpandAll(this TreeView treeView)
        {
            ExpandSubContainers(treeView);
        }

        /// <summary>
        /// Recursively expands all subcontainers within the given parent item 
        /// container. Will wait for the parent to finish generating its subcontainers
        /// if they are not yet available.
        /// </summary>
        /// <param name="parentContainer">The container for which all child containers 
        /// are to be expanded.</param>
        private static void ExpandSubContainers(ItemsControl parentContainer)
        {
            // Go through all the items of the given itemscontainer, searching for expanders
            foreach (object item in parentContainer.Items)
            {
                // ContainerFromItem returns null for an item whose container has not been
                // generated, so such items are skipped rather than expanded.
                TreeViewItem currentContainer =
                    parentContainer.ItemContainerGenerator.ContainerFromItem(item)
                        as TreeViewItem;
                if (currentContainer != null && currentContainer.Items.Count > 0)
                {
                    // Expand current container
                    currentContainer.IsExpanded = true;

                    // If the container has not been generated, we need to wait until
                    // it generates its containers 
                    // before we can search through the subcontainers.
                    if (currentContainer.ItemContainerGenerator.Status !=
                        GeneratorStatus.ContainersGenerated)
                    {
                        // We create an event that is fired when the status of the 
                        // ItemsContainerGenerator is changed.
                        EventHandler eh = null;

                        // The handler stays attached through intermediate status changes and
                        // detaches itself only once generation is complete, so it runs its
                        // recursion at most once.
                        eh = delegate
                        {
                            if (currentContainer.ItemContainerGenerator.Status ==
                                GeneratorStatus.ContainersGenerated)
                            {
                                // This recursion runs after ExpandAll has already returned, so
                                // deeper levels are expanded after the call ends.
                                ExpandSubContainers(currentContainer);
                                // Make sure we remove the event once it has
                                // been raised to avoid memory leaks.
                                currentContainer.ItemContainerGenerator.StatusChanged -= eh;
                            }
                        };
                        // Attach our newly created event.
                        currentContainer.ItemContainerGenerator.StatusChanged += eh;
                    }
                    else
                    {
                        ExpandSubContainers(currentContainer);
                    }
                }
            }
        }


        public static void SelectItem(this TreeView treeView, object item)
        {
            ExpandAndSelectItem(treeView, item);
        }

        /// <summary>
        /// Returns true only if the item was selected synchronously. A match found later inside a
        /// deferred handler cannot be reported to the caller.
        /// </summary>
        private static bool ExpandAndSelectItem(ItemsControl parentContainer, object itemToSelect)
        {
            //Check if we can find our element at the top level first.
            foreach (object item in parentContainer.Items)
            {
                TreeViewItem currentContainer =
                    parentContainer.ItemContainerGenerator.ContainerFromItem(item)
                        as TreeViewItem;

                // The == here compares object references, so an item that is only Equals to
                // itemToSelect does not match. A match also needs a generated container.
                if (item == itemToSelect && currentContainer != null)
                {
                    currentContainer.IsSelected = true;
                    currentContainer.BringIntoView();
                    currentContainer.Focus();
                    return true;
                }
            }

            // We could not find the container at this level, let's look through all the children of this 
            // level then
            foreach (object item in parentContainer.Items)
            {
                TreeViewItem currentContainer =
                    parentContainer.ItemContainerGenerator.ContainerFromItem(item)
                        as TreeViewItem;

                if (currentContainer != null && currentContainer.Items.Count > 0)
                {
                    // Expand current container
                    bool oldIsExpandedValue = currentContainer.IsExpanded;
                    // Setting IsExpanded is what causes the child containers to be generated.
                    currentContainer.IsExpanded = true;

                    // If the container has not been generated, we need to wait
                    // until it generates its containers before we can search
                    // through the subcontainers.
                    if (currentContainer.ItemContainerGenerator.Status !=
                        GeneratorStatus.ContainersGenerated)
                    {
                        // We create an event that is fired when the status 
                        // of the ItemsContainerGenerator is changed.
                        EventHandler eh = null;

                        // The search in this handler runs later, so the loop below has already
                        // moved on to the remaining siblings and may search them too.
                        eh = delegate
                        {
                            if (currentContainer.ItemContainerGenerator.Status ==
                                GeneratorStatus.ContainersGenerated)
                            {
                                if (!ExpandAndSelectItem(currentContainer, itemToSelect))
                                {
                                    // On a miss in the deferred path, the container is collapsed
                                    // rather than set back to oldIsExpandedValue.
                                    currentContainer.IsExpanded = false;
                                }
                                // Make sure we remove the event once it has
                                // been raised to avoid memory leaks.
                                currentContainer.ItemContainerGenerator.StatusChanged -= eh;
                            }
                        };

                        // Attach our newly created event.
                        currentContainer.ItemContainerGenerator.StatusChanged += eh;
                    }
                    else
                    {
                        // Siblings are searched depth-first in order. The first synchronous match
                        // stops the whole search.
                        if (!ExpandAndSelectItem(currentContainer, itemToSelect))
                        {
                            // The element does not seem to be in this part of the
                            // current subtree. Restore its expansion state and move
                            // onto the next one!
                            currentContainer.IsExpanded = oldIsExpandedValue;
                        }
                        else
                        {
                            return true;
                        }
                    }
                }
            }
    
            // We could not find the element in this subtree, return false.
            return false;
        }
    }
}
