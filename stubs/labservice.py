#!/usr/bin/env python3
"""Local replacement of Science Virtual Lab's online lab service (the server AlvoToApi posts to).

The real service cannot be had. This one handles every call the program makes (AlvoToApi in
src/Acoustics/Charting/AlvoToApi.cs, sent by LabServiceRequest.Send): devices, account registration and
verification with a code, profile update, support messages, study groups (create, join, exit, edit, fetch), tasks
and results, approve, block and contributor. Activation and payments are refused: this service makes no licence keys.
State is kept in memory, and in a JSON file too when LABSERVICE_STATE names one.
Verification codes, which the real service e-mails, are printed on standard output.

Start:  python3 stubs/labservice.py [PORT]      (or LABSERVICE_PORT=PORT; default 8765; 0 = any free port)
It listens on 127.0.0.1 and prints "Lab service listening on http://127.0.0.1:PORT" once ready.
The program finds it through its setting lab_service_url = http://127.0.0.1:PORT (plab settings JSON).

Every call is a POST of form fields; every answer is JSON: {"success": true|false, "message": "...", ...}
with the keys of JsonResponse (src/Acoustics/Charting/JsonResponse.cs). Python 3 standard library only.
"""
import json
import os
import random
import string
import sys
import threading
import time
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs

STATE_FILE = os.environ.get("LABSERVICE_STATE", "")
LOCK = threading.Lock()
STATE = {"devices": {}, "pending": {}, "accounts": [], "feedbacks": [], "groups": [], "participants": [],
         "tasks": [], "results": [], "revision": 0}


class Refused(Exception):
    """A call the service turns down: answered with success false and this message."""


def now():
    return int(time.time())


def new_code(length, taken):
    while True:
        code = "".join(random.choice(string.ascii_uppercase + string.digits) for _ in range(length))
        if code not in taken:
            return code


def load_state():
    if STATE_FILE and os.path.exists(STATE_FILE):
        with open(STATE_FILE) as f:
            STATE.update(json.load(f))


def save_state():
    STATE["revision"] += 1
    if STATE_FILE:
        with open(STATE_FILE + ".tmp", "w") as f:
            json.dump(STATE, f, indent=1)
        os.replace(STATE_FILE + ".tmp", STATE_FILE)


def find(table, **keys):
    for row in STATE[table]:
        if all(row.get(k) == v for k, v in keys.items()):
            return row
    return None


def flag(form, key):
    value = form.get(key, "")
    if value not in ("0", "1"):
        raise Refused("The value of %s must be 0 or 1." % key)
    return int(value)


# ---- accounts ----

def account_of(form):
    account = find("accounts", hash=form.get("user_hash", ""))
    if account is None or not form.get("user_hash"):
        raise Refused("Your account is not verified yet. Verify it from the user menu first.")
    return account


def register_device(form):
    STATE["devices"][form.get("device_id", "")] = dict(form, entry_date=now())
    return {"message": "Device registered."}


def register(form):
    email = form.get("email", "").strip().lower()
    if "@" not in email:
        raise Refused("Please give a valid e-mail address.")
    if not form.get("first_name") or not form.get("last_name"):
        raise Refused("Please give your first and last names.")
    code = "".join(random.choice(string.digits) for _ in range(6))
    STATE["pending"][email] = code
    print("Verification code for %s: %s" % (email, code), flush=True)
    return {"message": "A verification code was sent to %s." % email}


def verify(form):
    email = form.get("email", "").strip().lower()
    if not STATE["pending"].get(email) or STATE["pending"][email] != form.get("code", "").strip():
        raise Refused("The verification code is not correct.")
    del STATE["pending"][email]
    account = find("accounts", email=email)
    if account is None:
        base = "".join(c for c in form.get("first_name", "").lower() if c.isalnum()) or "user"
        number = 1
        while find("accounts", username="%s%d" % (base, number)):
            number += 1
        account = {"email": email, "username": "%s%d" % (base, number), "hash": new_code(32, ()),
                   "entry_date": now()}
        STATE["accounts"].append(account)
    account.update(first_name=form.get("first_name", ""), last_name=form.get("last_name", ""),
                   country=form.get("country", ""))
    return {"message": "Your account is verified.",
            "data": {"username": account["username"], "hash": account["hash"]}}


def update_profile(form):
    account = account_of(form)
    account.update(first_name=form.get("first_name", account["first_name"]),
                   last_name=form.get("last_name", account["last_name"]),
                   country=form.get("country", account["country"]))
    return {"message": "Your profile was updated."}


def feedback(form):
    if not form.get("message", "").strip():
        raise Refused("Please write a message.")
    STATE["feedbacks"].append({"name": form.get("name", ""), "email": form.get("email", ""),
                               "message": form["message"], "entry_date": now()})
    return {"message": "Your message was sent. We will answer by e-mail."}


# ---- study groups ----

def group_of(form):
    group = find("groups", group_id=form.get("group_id", ""))
    if group is None:
        raise Refused("No group has this id.")
    return group


def in_group(participant):
    return participant is not None and participant["approved"] == 1 and participant["blocked"] == 0 \
        and participant["exit"] == 0


def admin_of(form):
    account, group = account_of(form), group_of(form)
    if group["admin"] != account["username"]:
        raise Refused("Only the group's admin may do this.")
    return account, group


def member_of(form, group):
    participant = find("participants", group_id=group["group_id"], username=form.get("username", ""))
    if participant is None:
        raise Refused("This user is not in the group.")
    if participant["username"] == group["admin"]:
        raise Refused("The group's admin cannot be changed.")
    return participant


def mode_of(form):
    mode = form.get("mode", "").strip().lower()
    if mode not in ("private", "public"):
        raise Refused("The group's mode must be private or public.")
    return mode


def create_group(form):
    account = account_of(form)
    name = form.get("group_name", "").strip()
    if not name:
        raise Refused("Please give the group a name.")
    group = {"group_id": new_code(6, [g["group_id"] for g in STATE["groups"]]), "admin": account["username"],
             "group_name": name, "mode": mode_of(form), "entry_date": now()}
    STATE["groups"].append(group)
    STATE["participants"].append({"group_id": group["group_id"], "username": account["username"], "exit": 0,
                                  "can_share": 1, "approved": 1, "blocked": 0, "entry_date": now()})
    return {"message": "The group %s was created. Its id is %s." % (name, group["group_id"]),
            "group_id": group["group_id"]}


def join_group(form):
    account, group = account_of(form), group_of(form)
    participant = find("participants", group_id=group["group_id"], username=account["username"])
    if participant is not None and participant["blocked"] == 1:
        raise Refused("You are blocked from this group.")
    if participant is not None and participant["exit"] == 0:
        raise Refused("You are already in this group.")
    if participant is None:
        participant = {"group_id": group["group_id"], "username": account["username"], "can_share": 0,
                       "blocked": 0, "entry_date": now()}
        STATE["participants"].append(participant)
    participant.update(exit=0, approved=1 if group["mode"] == "public" else 0)
    message = "You joined %s." if participant["approved"] else "You asked to join %s; its admin will approve you."
    return {"message": message % group["group_name"], "participant": participant}


def edit_group(form):
    account, group = admin_of(form)
    name = form.get("group_name", "").strip()
    if not name:
        raise Refused("Please give the group a name.")
    group.update(group_name=name, mode=mode_of(form))
    return {"message": "The group was updated."}


def exit_group(form):
    account, group = account_of(form), group_of(form)
    if form.get("username") == account["username"]:
        if group["admin"] == account["username"]:
            raise Refused("The group's admin cannot leave the group.")
        participant = find("participants", group_id=group["group_id"], username=account["username"])
        if participant is None:
            raise Refused("You are not in this group.")
        message = "You left the group."
    else:
        account, group = admin_of(form)
        participant = member_of(form, group)
        message = "%s was removed from the group." % participant["username"]
    participant["exit"] = 1
    return {"message": message, "participant": participant}


def block(form):
    account, group = admin_of(form)
    participant = member_of(form, group)
    participant["blocked"] = flag(form, "blocked")
    return {"message": "%s was %s." % (participant["username"], "blocked" if participant["blocked"] else "unblocked"),
            "participant": participant}


def approve(form):
    account, group = admin_of(form)
    participant = member_of(form, group)
    participant["approved"] = 1
    return {"message": "%s was approved." % participant["username"], "participant": participant}


def contributor(form):
    account, group = admin_of(form)
    participant = member_of(form, group)
    participant["can_share"] = flag(form, "can_share")
    state = "may now share tasks" if participant["can_share"] else "may no longer share tasks"
    return {"message": "%s %s." % (participant["username"], state), "participant": participant}


def fetch(form):
    account = account_of(form)
    mine = [p for p in STATE["participants"] if p["username"] == account["username"]
            and form.get("group_id", "") in ("", p["group_id"])]
    group_ids = [p["group_id"] for p in mine]
    open_ids = [p["group_id"] for p in mine if in_group(p)]
    participants = [p for p in STATE["participants"] if p["group_id"] in group_ids]
    names = set(p["username"] for p in participants)
    tasks = [t for t in STATE["tasks"] if t["group_id"] in open_ids]
    task_codes = [t["code"] for t in tasks]
    known = json.loads(form.get("result_codes") or "[]")
    return {"message": "Your groups are up to date.",
            "groups": [g for g in STATE["groups"] if g["group_id"] in group_ids],
            "participants": participants,
            "users": [{"username": a["username"], "first_name": a["first_name"], "last_name": a["last_name"],
                       "country": a["country"], "entry_date": a["entry_date"]}
                      for a in STATE["accounts"] if a["username"] in names],
            "tasks": tasks,
            "results": [r for r in STATE["results"] if r["task_code"] in task_codes and r["code"] not in known],
            "data_token": str(STATE["revision"])}


# ---- tasks and results ----

def number(form, key):
    try:
        return float(form.get(key, ""))
    except ValueError:
        raise Refused("The value of %s must be a number." % key)


def share_task(form):
    account, group = account_of(form), group_of(form)
    participant = find("participants", group_id=group["group_id"], username=account["username"])
    if not in_group(participant) or not participant["can_share"]:
        raise Refused("You may not share tasks in this group.")
    if not form.get("title", "").strip():
        raise Refused("Please give the task a title.")
    task = {"group_id": group["group_id"], "code": new_code(8, [t["code"] for t in STATE["tasks"]]),
            "title": form["title"].strip(), "shared_by": account["username"], "data": form.get("data", "{}"),
            "deadline": int(number(form, "deadline")), "entry_date": now()}
    STATE["tasks"].append(task)
    return {"message": "The task %s was shared with %s." % (task["title"], group["group_name"]), "code": task["code"]}


def edit_task(form):
    account = account_of(form)
    task = find("tasks", code=form.get("task_code", ""))
    if task is None:
        raise Refused("No task has this code.")
    if account["username"] not in (task["shared_by"], find("groups", group_id=task["group_id"])["admin"]):
        raise Refused("Only the task's author or the group's admin may edit it.")
    if not form.get("title", "").strip():
        raise Refused("Please give the task a title.")
    task.update(title=form["title"].strip(), deadline=int(number(form, "deadline")), data=form.get("data", task["data"]))
    return {"message": "The task was updated."}


def submit_result(form):
    account, group = account_of(form), group_of(form)
    task = find("tasks", code=form.get("task_code", ""), group_id=group["group_id"])
    if task is None:
        raise Refused("No task of this group has this code.")
    if not in_group(find("participants", group_id=group["group_id"], username=account["username"])):
        raise Refused("You are not in this group.")
    if task["deadline"] < now():
        raise Refused("The task is closed: its deadline has passed.")
    result = find("results", task_code=task["code"], username=account["username"])
    if result is None:
        result = {"code": new_code(10, [r["code"] for r in STATE["results"]]), "task_code": task["code"],
                  "username": account["username"]}
        STATE["results"].append(result)
    result.update(aggregate_score=number(form, "aggregate_score"), data=form.get("data", "{}"), entry_date=now())
    return {"message": "Your result was received.", "code": result["code"]}


def no_licence(form):
    raise Refused("Activation and payments are not handled here: this service makes no licence keys.")


CALLS = {
    "/v1/devices": register_device,
    "/v1/registration": register,
    "/v1/registration/verify": verify,
    "/v1/app-users/update": update_profile,
    "/v1/feedbacks": feedback,
    "/v1/groups": create_group,
    "/v1/groups/join": join_group,
    "/v1/groups/edit": edit_group,
    "/v1/groups/exit": exit_group,
    "/v1/groups/fetch": fetch,
    "/v1/groups/block": block,
    "/v1/groups/approve": approve,
    "/v1/groups/contributor": contributor,
    "/v1/groups/tasks": share_task,
    "/v1/groups/tasks/edit": edit_task,
    "/v1/groups/tasks/results": submit_result,
    "/v1/activate": no_licence,
    "/v1/payments/initialize": no_licence,
    "/v1/payments/verify": no_licence,
}


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def answer(self, status, reply):
        body = json.dumps(reply).encode("utf-8")
        self.send_response(status)
        self.send_header("Content-Type", "application/json; charset=utf-8")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def do_POST(self):
        length = int(self.headers.get("Content-Length") or 0)
        form = {k: v[0] for k, v in parse_qs(self.rfile.read(length).decode("utf-8"), keep_blank_values=True).items()}
        call = CALLS.get(self.path.split("?")[0].rstrip("/"))
        if call is None:
            self.answer(404, {"success": False, "message": "Unknown call: %s" % self.path})
            return
        with LOCK:
            try:
                reply = dict(call(form), success=True)
                if call is not fetch:
                    save_state()
            except Refused as refusal:
                reply = {"success": False, "message": str(refusal)}
        self.answer(200, reply)

    def do_GET(self):
        self.answer(405, {"success": False, "message": "The lab service takes POST requests only."})


def main():
    port = int(sys.argv[1] if len(sys.argv) > 1 else os.environ.get("LABSERVICE_PORT", "8765"))
    load_state()
    server = ThreadingHTTPServer(("127.0.0.1", port), Handler)
    print("Lab service listening on http://127.0.0.1:%d" % server.server_address[1], flush=True)
    try:
        server.serve_forever()
    except KeyboardInterrupt:
        pass


if __name__ == "__main__":
    main()
